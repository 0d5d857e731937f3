/*
 * Describes a physical dimension as eight exponents: length, mass, time, current, temperature,
 * molar amount, luminous intensity and angle. Each exponent is a fraction, held as a numerator
 * field and a denominator field that defaults to 1. The + and - operators combine two dimensions
 * exponent by exponent, and * and / scale every exponent by an integer. Each operator builds a
 * fresh result through a virtual method and a shared internal helper, then trims every fraction by
 * one divisibility rule. XML and DSP transfer carry only the numerators, plus unit ids for XML.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Common;

namespace ASAM.ODS.BaseModel
{
    [Serializable]
    public class AoPhysicalDimension : AsamBaseEntity
    {
        public const long BID = 15;

        #region prop area

        //lengthExp
        protected int lengthExp = 0;
        public int LengthExp
        {
            get { return lengthExp; }
            set { lengthExp = value; }
        }

        //massExp
        protected int massExp = 0;
        public int MassExp
        {
            get { return massExp; }
            set { massExp = value; }
        }

        //timeExp
        protected int timeExp = 0;
        public int TimeExp
        {
            get { return timeExp; }
            set { timeExp = value; }
        }

        //currentExp
        protected int currentExp = 0;
        public int CurrentExp
        {
            get { return currentExp; }
            set { currentExp = value; }
        }

        //temperatureExp
        protected int temperatureExp = 0;
        public int TemperatureExp
        {
            get { return temperatureExp; }
            set { temperatureExp = value; }
        }

        //molarAmountExp
        protected int molarAmountExp = 0;
        public int MolarAmountExp
        {
            get { return molarAmountExp; }
            set { molarAmountExp = value; }
        }

        //luminousIntensityExp
        protected int luminousIntensityExp = 0;
        public int LuminousIntensityExp
        {
            get { return luminousIntensityExp; }
            set { luminousIntensityExp = value; }
        }

        //angleExp
        protected int angleExp = 0;
        public int AngleExp
        {
            get { return angleExp; }
            set { angleExp = value; }
        }

        //lengthExpDen
        private int lengthExpDen = 1;
        public int LengthExpDen
        {
            get { return lengthExpDen; }
            set { lengthExpDen = value; }
        }

        //massExpDen
        private int massExpDen = 1;
        public int MassExpDen
        {
            get { return massExpDen; }
            set { massExpDen = value; }
        }

        //timeExpDen
        private int timeExpDen = 1;
        public int TimeExpDen
        {
            get { return timeExpDen; }
            set { timeExpDen = value; }
        }

        //currentExpDen
        private int currentExpDen = 1;
        public int CurrentExpDen
        {
            get { return currentExpDen; }
            set { currentExpDen = value; }
        }

        //temperatureExpDen
        private int temperatureExpDen = 1;
        public int TemperatureExpDen
        {
            get { return temperatureExpDen; }
            set { temperatureExpDen = value; }
        }

        //molarAmountExpDen
        private int molarAmountExpDen = 1;
        public int MolarAmountExpDen
        {
            get { return molarAmountExpDen; }
            set { molarAmountExpDen = value; }
        }

        //luminousIntensityExpDen
        private int luminousIntensityExpDen = 1;
        public int LuminousIntensityExpDen
        {
            get { return luminousIntensityExpDen; }
            set { luminousIntensityExpDen = value; }
        }

        //angleExpDen
        private int angleExpDen = 1;
        public int AngleExpDen
        {
            get { return angleExpDen; }
            set { angleExpDen = value; }
        }

        //Units
        private List<AoUnit> units = new List<AoUnit>();
        public List<AoUnit> Units
        {
            get { return units; }
            set { units = value; }
        }
        /// <summary>
        /// Holds the unit ids read from XML; LoadFromXML replaces the whole list, and UnitIds
        /// exposes it without a setter.
        /// </summary>
        private List<ulong> unitIds = new List<ulong>();
        public ICollection<ulong> UnitIds
        {
            get { return unitIds; }
        }

        public void AddUnits(AoUnit unit)
        {
            // AddChildInstance decides whether the unit is added, and no back-link to this
            // dimension is set here.
            AddChildInstance(ref units, unit);
        }
        #endregion

        public static AoPhysicalDimension operator +(AoPhysicalDimension d1, AoPhysicalDimension d2)
        {
            // Add is virtual, so a subclass override can create a different result object and pass
            // it to internalAdd; d1 must not be null.
            return d1.Add(d2);
        }

        protected virtual AoPhysicalDimension Add(AoPhysicalDimension d2)
        {
            // The result is a new dimension whose name, units and ids keep their defaults; only
            // the exponents are computed.
            AoPhysicalDimension ret = new AoPhysicalDimension();
            return internalAdd(ret, d2);
        }

        /// <summary>
        /// Fills r with this dimension's exponents plus d2's, one pair per base quantity, and
        /// returns r without changing this or d2; for example, length 1/2 plus length 1/3 gives
        /// 5/6.
        /// </summary>
        protected AoPhysicalDimension internalAdd(AoPhysicalDimension r, AoPhysicalDimension d2)
        {
            AoPhysicalDimension d1 = this;

            AddFraction(ref r.lengthExp, ref r.lengthExpDen, d1.lengthExp, d1.lengthExpDen, d2.lengthExp, d2.lengthExpDen);
            AddFraction(ref r.massExp, ref r.massExpDen, d1.massExp, d1.massExpDen, d2.massExp, d2.massExpDen);
            AddFraction(ref r.timeExp, ref r.timeExpDen, d1.timeExp, d1.timeExpDen, d2.timeExp, d2.timeExpDen);
            AddFraction(ref r.currentExp, ref r.currentExpDen, d1.currentExp, d1.currentExpDen, d2.currentExp, d2.currentExpDen);
            AddFraction(ref r.temperatureExp, ref r.temperatureExpDen, d1.temperatureExp, d1.temperatureExpDen, d2.temperatureExp, d2.temperatureExpDen);
            AddFraction(ref r.molarAmountExp, ref r.molarAmountExpDen, d1.molarAmountExp, d1.molarAmountExpDen, d2.molarAmountExp, d2.molarAmountExpDen);
            AddFraction(ref r.luminousIntensityExp, ref r.luminousIntensityExpDen, d1.luminousIntensityExp, d1.luminousIntensityExpDen, d2.luminousIntensityExp, d2.luminousIntensityExpDen);
            AddFraction(ref r.angleExp, ref r.angleExpDen, d1.angleExp, d1.angleExpDen, d2.angleExp, d2.angleExpDen);

            return r;
        }

        public static AoPhysicalDimension operator -(AoPhysicalDimension d1, AoPhysicalDimension d2)
        {
            return d1.Sub(d2);
        }

        protected virtual AoPhysicalDimension Sub(AoPhysicalDimension d2)
        {
            AoPhysicalDimension ret = new AoPhysicalDimension();
            return internalSub(ret, d2);
        }

        /// <summary>
        /// Works like internalAdd but subtracts each of d2's exponents from this one's; for
        /// example, time 1/1 minus time 3/1 gives -2/1, which is left as is because the denominator
        /// is 1.
        /// </summary>
        protected AoPhysicalDimension internalSub(AoPhysicalDimension r, AoPhysicalDimension d2)
        {
            AoPhysicalDimension d1 = this;

            SubFraction(ref r.lengthExp, ref r.lengthExpDen, d1.lengthExp, d1.lengthExpDen, d2.lengthExp, d2.lengthExpDen);
            SubFraction(ref r.massExp, ref r.massExpDen, d1.massExp, d1.massExpDen, d2.massExp, d2.massExpDen);
            SubFraction(ref r.timeExp, ref r.timeExpDen, d1.timeExp, d1.timeExpDen, d2.timeExp, d2.timeExpDen);
            SubFraction(ref r.currentExp, ref r.currentExpDen, d1.currentExp, d1.currentExpDen, d2.currentExp, d2.currentExpDen);
            SubFraction(ref r.temperatureExp, ref r.temperatureExpDen, d1.temperatureExp, d1.temperatureExpDen, d2.temperatureExp, d2.temperatureExpDen);
            SubFraction(ref r.molarAmountExp, ref r.molarAmountExpDen, d1.molarAmountExp, d1.molarAmountExpDen, d2.molarAmountExp, d2.molarAmountExpDen);
            SubFraction(ref r.luminousIntensityExp, ref r.luminousIntensityExpDen, d1.luminousIntensityExp, d1.luminousIntensityExpDen, d2.luminousIntensityExp, d2.luminousIntensityExpDen);
            SubFraction(ref r.angleExp, ref r.angleExpDen, d1.angleExp, d1.angleExpDen, d2.angleExp, d2.angleExpDen);

            return r;
        }

        /// <summary>
        /// Multiplies every exponent by n; for example, n = 2 squares the dimension.
        /// </summary>
        public static AoPhysicalDimension operator *(AoPhysicalDimension d1, int n)
        {
            return d1.Mul(n);
        }

        protected virtual AoPhysicalDimension Mul(int n)
        {
            AoPhysicalDimension ret = new AoPhysicalDimension();
            return internalMul(ret, n);
        }

        /// <summary>
        /// Each numerator is multiplied by n and its denominator is kept, then the fraction is
        /// trimmed; length 1/2 times 4 gives 4/2, which becomes 2/1.
        /// </summary>
        protected AoPhysicalDimension internalMul(AoPhysicalDimension r, int n)
        {
            AoPhysicalDimension d1 = this;

            FractionMul(ref r.lengthExp, ref r.lengthExpDen, d1.lengthExp, d1.lengthExpDen, n);
            FractionMul(ref r.massExp, ref r.massExpDen, d1.massExp, d1.massExpDen, n);
            FractionMul(ref r.timeExp, ref r.timeExpDen, d1.timeExp, d1.timeExpDen, n);
            FractionMul(ref r.currentExp, ref r.currentExpDen, d1.currentExp, d1.currentExpDen, n);
            FractionMul(ref r.temperatureExp, ref r.temperatureExpDen, d1.temperatureExp, d1.temperatureExpDen, n);
            FractionMul(ref r.molarAmountExp, ref r.molarAmountExpDen, d1.molarAmountExp, d1.molarAmountExpDen, n);
            FractionMul(ref r.luminousIntensityExp, ref r.luminousIntensityExpDen, d1.luminousIntensityExp, d1.luminousIntensityExpDen, n);
            FractionMul(ref r.angleExp, ref r.angleExpDen, d1.angleExp, d1.angleExpDen, n);

            return r;
        }

        /// <summary>
        /// Divides every exponent by n by multiplying its denominator; for example, length 1/1
        /// divided by 2 gives 1/2.
        /// </summary>
        public static AoPhysicalDimension operator /(AoPhysicalDimension d1, int n)
        {
            return d1.Div(n);
        }

        protected virtual AoPhysicalDimension Div(int n)
        {
            AoPhysicalDimension ret = new AoPhysicalDimension();
            return internalDiv(ret, n);
        }

        /// <summary>
        /// With n = 0 every denominator becomes 0. With a negative n the denominators turn
        /// negative, and trimming, which needs a denominator above 1, leaves them that way.
        /// </summary>
        protected AoPhysicalDimension internalDiv(AoPhysicalDimension r, int n)
        {
            AoPhysicalDimension d1 = this;

            FractionDiv(ref r.lengthExp, ref r.lengthExpDen, d1.lengthExp, d1.lengthExpDen, n);
            FractionDiv(ref r.massExp, ref r.massExpDen, d1.massExp, d1.massExpDen, n);
            FractionDiv(ref r.timeExp, ref r.timeExpDen, d1.timeExp, d1.timeExpDen, n);
            FractionDiv(ref r.currentExp, ref r.currentExpDen, d1.currentExp, d1.currentExpDen, n);
            FractionDiv(ref r.temperatureExp, ref r.temperatureExpDen, d1.temperatureExp, d1.temperatureExpDen, n);
            FractionDiv(ref r.molarAmountExp, ref r.molarAmountExpDen, d1.molarAmountExp, d1.molarAmountExpDen, n);
            FractionDiv(ref r.luminousIntensityExp, ref r.luminousIntensityExpDen, d1.luminousIntensityExp, d1.luminousIntensityExpDen, n);
            FractionDiv(ref r.angleExp, ref r.angleExpDen, d1.angleExp, d1.angleExpDen, n);

            return r;
        }

        /// <summary>
        /// Adds n1/d1 and n2/d2 into nr/dr. Equal denominators are kept; otherwise their product
        /// becomes the common denominator, so 1/2 + 1/3 gives (3 + 2) over 6, that is 5/6.
        /// </summary>
        private static void AddFraction(ref int nr, ref int dr, int n1, int d1, int n2, int d2)
        {
            if (d1 == d2) //same denominator
            {
                dr = d1;
                nr = n1 + n2;
            }
            else
            {
                dr = d1 * d2; //get new common Denominator
                nr = n1 * d2 + n2 * d1;
            }

            //cut the fraction
            if (Math.Abs(nr) > 1 && dr > 1)
            {
                if (dr % nr == 0)
                {
                    dr = dr / nr;
                    // A negative numerator makes dr negative after the division, and the sign is
                    // then moved back to the numerator, so -2/4 becomes -1/2.
                    if (dr > 0)
                        nr = 1;
                    else
                    {
                        dr = -dr;
                        nr = -1;
                    }
                }
                else if (nr % dr == 0)
                {
                    nr = nr / dr;
                    dr = 1;
                }
            }
        }

        private static void SubFraction(ref int nr, ref int dr, int n1, int d1, int n2, int d2)
        {
            // Follows the same steps as AddFraction but subtracts n2/d2; 1/2 - 1/3 gives (3 - 2)
            // over 6, that is 1/6.
            if (d1 == d2) //same denominator
            {
                dr = d1;
                nr = n1 - n2;
            }
            else
            {
                dr = d1 * d2; //get new common Denominator
                nr = n1 * d2 - n2 * d1;
            }

            //cut the fraction
            if (Math.Abs(nr) > 1 && dr > 1)
            {
                if (dr % nr == 0)
                {
                    dr = dr / nr;
                    if (dr > 0)
                        nr = 1;
                    else
                    {
                        dr = -dr;
                        nr = -1;
                    }
                }
                else if (nr % dr == 0)
                {
                    nr = nr / dr;
                    dr = 1;
                }
            }
        }

        /// <summary>
        /// Multiplies only the numerator by num and keeps d1, then applies the same trimming rule.
        /// </summary>
        private static void FractionMul(ref int nr, ref int dr, int n1, int d1, int num)
        {
            nr = n1 * num;
            dr = d1;

            //cut the fraction
            if (Math.Abs(nr) > 1 && dr > 1)
            {
                if (dr % nr == 0)
                {
                    dr = dr / nr;
                    if (dr > 0)
                        nr = 1;
                    else
                    {
                        dr = -dr;
                        nr = -1;
                    }
                }
                else if (nr % dr == 0)
                {
                    nr = nr / dr;
                    dr = 1;
                }
            }
        }

        /// <summary>
        /// Divides by multiplying only the denominator by num and keeping n1, then trims; 2/1
        /// divided by 2 gives 2/2, which trims to 1/1.
        /// </summary>
        private static void FractionDiv(ref int nr, ref int dr, int n1, int d1, int num)
        {
            dr = d1 * num;
            nr = n1;

            //cut the fraction
            if (Math.Abs(nr) > 1 && dr > 1)
            {
                if (dr % nr == 0)
                {
                    dr = dr / nr;
                    if (dr > 0)
                        nr = 1;
                    else
                    {
                        dr = -dr;
                        nr = -1;
                    }
                }
                else if (nr % dr == 0)
                {
                    nr = nr / dr;
                    dr = 1;
                }
            }
        }

        /// <summary>
        /// Returns true when all numerators match and, for each non-zero numerator, the
        /// denominators match too, so 0/1 and 0/2 count as equal. Angle exponents are not compared,
        /// and 1/2 against 2/4 counts as different because fractions are not reduced before the
        /// comparison. A null argument returns false.
        /// </summary>
        public bool PhyDimEquals(AoPhysicalDimension b)
        {
            if (b == null) return false;

            if (lengthExp == b.lengthExp &&
                (lengthExpDen == b.lengthExpDen || lengthExp == 0) &&
                massExp == b.massExp &&
                (massExpDen == b.massExpDen || massExp == 0) &&
                timeExp == b.timeExp &&
                (timeExpDen == b.timeExpDen || timeExp == 0) &&
                currentExp == b.currentExp &&
                (currentExpDen == b.currentExpDen || currentExp == 0) &&
                temperatureExp == b.temperatureExp &&
                (temperatureExpDen == b.temperatureExpDen || temperatureExp == 0) &&
                molarAmountExp == b.molarAmountExp &&
                (molarAmountExpDen == b.molarAmountExpDen || molarAmountExp == 0) &&
                luminousIntensityExp == b.luminousIntensityExp &&
                (luminousIntensityExpDen == b.luminousIntensityExpDen || luminousIntensityExp == 0))
            {
                return true; //means the same physical dimension
            }
            else
            {
                return false;
            }
        }

        #region Import/Export to related DSP struct
        /// <summary>
        /// Only numerators are copied, each cast to int; denominators keep their current values.
        /// </summary>
        public virtual void ImportFormDSPStruct(AoPhysicalDimensionDSP phyDim)
        {
            LengthExp = (int)phyDim.len;
            MassExp = (int)phyDim.mas;
            TimeExp = (int)phyDim.tim;
            CurrentExp = (int)phyDim.cur;
            TemperatureExp = (int)phyDim.temp;
            MolarAmountExp = (int)phyDim.mol;
            LuminousIntensityExp = (int)phyDim.lum;
            AngleExp = (int)phyDim.angle;
        }

        public virtual void ExportToDSPStruct(ref AoPhysicalDimensionDSP phyDim)
        {
            // Denominators are not exported, so a fractional exponent such as 1/2 reaches the
            // struct as 1.
            phyDim.len = LengthExp;
            phyDim.mas = MassExp;
            phyDim.tim = TimeExp;
            phyDim.cur = CurrentExp;
            phyDim.temp = TemperatureExp;
            phyDim.mol = MolarAmountExp;
            phyDim.lum = LuminousIntensityExp;
            phyDim.angle = AngleExp;
        }

        #endregion

        public override void LoadFromXML(XmlNode node)
        {
            // Base entity fields are read first; only numerators follow, so denominators keep
            // their values, which are 1 on a new object.
            base.LoadFromXML(node);

            Utils.ReadChild<int>(node, CommonConstant.LengthExponent, NamespacePrefix, NsMgr, ref lengthExp);
            Utils.ReadChild<int>(node, CommonConstant.MassExponent, NamespacePrefix, NsMgr, ref massExp);
            Utils.ReadChild<int>(node, CommonConstant.TimeExponent, NamespacePrefix, NsMgr, ref timeExp);
            Utils.ReadChild<int>(node, CommonConstant.CurrentExponent, NamespacePrefix, NsMgr, ref currentExp);
            Utils.ReadChild<int>(node, CommonConstant.TemperatureExponent, NamespacePrefix, NsMgr, ref temperatureExp);
            Utils.ReadChild<int>(node, CommonConstant.MolarAmountExponent, NamespacePrefix, NsMgr, ref molarAmountExp);
            Utils.ReadChild<int>(node, CommonConstant.LuminousIntensityExponent, NamespacePrefix, NsMgr, ref luminousIntensityExp);
            Utils.ReadChild<int>(node, CommonConstant.AngleExponent, NamespacePrefix, NsMgr, ref angleExp);

            string unitList = string.Empty;
            Utils.ReadChild<string>(node, CommonConstant.Units, NamespacePrefix, NsMgr, ref unitList);
            if (!string.IsNullOrEmpty(unitList))
            {
                // Unit ids are kept as numbers in unitIds and Units is not filled here; an empty
                // Units child leaves unitIds as it was.
                unitIds = ParseIDListString(unitList);
            }
        }

        public override void SaveToXML(XmlNode node)
        {
            base.SaveToXML(node);

            Utils.AddChild(node, CommonConstant.LengthExponent, lengthExp, false);
            Utils.AddChild(node, CommonConstant.MassExponent, massExp, false);
            Utils.AddChild(node, CommonConstant.TimeExponent, timeExp, false);
            Utils.AddChild(node, CommonConstant.CurrentExponent, currentExp, false);
            Utils.AddChild(node, CommonConstant.TemperatureExponent, temperatureExp, false);
            Utils.AddChild(node, CommonConstant.MolarAmountExponent, molarAmountExp, false);
            Utils.AddChild(node, CommonConstant.LuminousIntensityExponent, luminousIntensityExp, false);
            Utils.AddChild(node, CommonConstant.AngleExponent, angleExp, false);
            // The id list is built from the Units objects rather than from unitIds.
            Utils.AddChild(node, CommonConstant.Units, BuildIDListString(units), false);
        }
    }

}
