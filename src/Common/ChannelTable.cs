using System;

namespace Common
{
    /// <summary>
    /// The channel table of a file with nVersion below 10: its header and one element per
    /// channel.
    /// </summary>
    public class ChannelTable
    {
        public ChannelTableHeader ChannelHeader;
        public ChannelTableElem[] ChannelTableElems;

        /// <summary>
        /// A table of count channels, all elements zero; nTotalChannelNum is count.
        /// </summary>
        public ChannelTable(int count)
        {
            ChannelHeader.nTotalChannelNum = count;
            ChannelTableElems = new ChannelTableElem[count];
        }
    }

    /// <summary>
    /// The channel table of a file with nVersion 10 or above.
    /// </summary>
    public class SpiderChannelTable
    {
        public ChannelTableHeader ChannelHeader;
        public SpiderChannelTableElem[] ChannelTableElems;

        /// <summary>
        /// A table of count channels, all elements zero; nTotalChannelNum is count.
        /// </summary>
        public SpiderChannelTable(int count)
        {
            ChannelHeader.nTotalChannelNum = count;
            ChannelTableElems = new SpiderChannelTableElem[count];
        }
    }
}
