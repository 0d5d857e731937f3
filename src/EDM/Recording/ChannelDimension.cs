namespace EDM.Recording
{
    /// <summary>
    /// Dimension index passed to GetUnit and GetQuantity: 0 is the x axis, 1 y and 2 z.
    /// </summary>
    public enum ChannelDimension : int
    {
        Dimension_X = 0,
        Dimension_Y = 1,
        Dimension_Z = 2
    }
}
