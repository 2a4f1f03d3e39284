/*
 * Fills chart drawing elements from the per-bar series passed to a script's drawing functions.
 * Each method casts the given IPaintingElement to the subtype it needs and sets its PositionType:
 * Null when nothing is drawn, SinglePoint for one-off elements and for a true scalar condition
 * covering every bar up to Functions.DATACOUNT(), and DayLine or a frame type when points are
 * chosen bar by bar. A series read at a bar past its end gives its last value, so a single value
 * acts as a constant. Most per-bar paths skip bars whose condition is 0 or NaN.
 */
using System;
using System.Collections.Generic;
using BRITEZA.IndexCenterCore.Common;

namespace BRITEZA.IndexCenterCore
{
    /// <summary>
    /// 画线函数实现类。
    /// 
    /// 所有的画线函数的参数必须和vector表的对应Output类型(type1)相符！
    /// </summary>
    public class PaintingFunctions
    {
        /// <summary>
        /// Only the last value of x decides. A 0 makes the element Null and returns before the
        /// cast, so any element type works on that path. Any other value, NaN included, makes it a
        /// SinglePoint BMPElement naming bmpName. x must hold at least one value.
        /// </summary>
        public static void DRAWBKBMP(float[] x, string bmpName, IPaintingElement element)
        {
            if (x[x.Length - 1] == 0)
            {
                element.PositionType = PositionType.Null;

                return;
            }

            BMPElement e = (BMPElement)element;
			e.PositionType = PositionType.SinglePoint;
            e.BmpName = bmpName;
        }


        /// <summary>
        /// Uses the same last-value test as DRAWBKBMP. from and to are truncated to int and written
        /// as lowercase hexadecimal text before Util.GetColor reads them, e.g. 255 becomes "ff" and
        /// 65280 becomes "ff00".
        /// </summary>
        public static void DRAWGBK(float[] x, float from, float to, int d, IPaintingElement element)
        {
            if (x[x.Length - 1] == 0)
            {
                element.PositionType = PositionType.Null;

                return;
            }

            GBKElement e = (GBKElement)element;
            e.FromColor = Util.GetColor(Convert.ToString((int)from,16));
            e.ToColor = Util.GetColor(Convert.ToString((int)to,16));
			e.PositionType = PositionType.SinglePoint;
            // Only 0 and 1 are kept as the tag; any other d becomes 0.
            e.Tag = d == 0 || d == 1 ? d : 0;

        }


        /// <summary>
        /// Puts an icon at each bar where x is nonzero, at the height y has for that bar. NaN in x
        /// counts as nonzero, while a NaN height drops the bar. type picks the icon: "DEF" followed
        /// by a number, or "CUSTOM" followed by a name.
        /// </summary>
        public static void DRAWICON(float[] x, float[] y, string type, IPaintingElement element)
        {
            IconElement e = (IconElement)element;

            e.PositionList = new List<PositionElement>();
            if (type.StartsWith("DEF"))
            {
                e.CustomIconName = "";
                // E.g. "DEF7" gives tag 7 and "DEF20" gives 1, as only 1 to 15 are kept. Text
                // after DEF that is not a number, or no text at all, makes Convert.ToInt32 throw
                // FormatException.
                string typeValue = type.Substring(3);
                int typeInt = Convert.ToInt32(typeValue);
                e.IconTag = typeInt >= 1 && typeInt <= 15 ? typeInt : 1;
            }
            else if (type.StartsWith("CUSTOM"))
            {
                // E.g. "CUSTOMstar" names the icon "star" with tag 0. A type with neither prefix
                // leaves the icon name and tag as they were.
                e.CustomIconName = type.Length > 6 ? type.Substring(6) : "";
                e.IconTag = 0;
            }

            e.PositionType = PositionType.DayLine;

            for (int i = 0; i < x.Length; i++)
            {
                if (x[i] != 0)
                {
                    float dyValue;
                    // A y shorter than x is padded with its last value.
                    if (i >= y.Length)
                    {
                        dyValue = y[y.Length-1];
                    }
                    else
                    {
                        dyValue = y[i];
                    }

                    if (!float.IsNaN(dyValue))
                    {
                        e.PositionList.Add(new PositionElement(i, dyValue));
                    }

                }
            }
        }

        /// <summary>
        /// Builds line segments as start and end points in pairs. A bar where x is true (nonzero,
        /// not NaN) opens a segment at price n, and a later bar where y is true closes it at price
        /// m. Bars run to the longer of x and y, each padded with its last value; n and m are
        /// padded too.
        /// </summary>
        public static void DRAWLINE(float[] x, float[] n, float[] y, float[] m, int type, IPaintingElement element)
        {
            int COUNT = x.Length >= y.Length ? x.Length : y.Length;
            // True while no start is pending, so the next true x opens a segment; false while
            // waiting for a true y.
            bool moveTo = true;                     // 初始标志为MOVETO类型
            LineElement e = (LineElement)element;
            e.ExtendTag = type;
            e.PositionList = new List<PositionElement>();		// 线图的坐标必须是从小到大的！
            e.PositionType = PositionType.DayLine;
            
            for (int i = 0; i < COUNT; i++)
            {
                float tempN = 0;
                float tempY = 0;

                bool xValid = false;
                bool yValid = false;

                if ((i < x.Length && x[i] != 0 && !float.IsNaN(x[i]))
                    || (i >= x.Length && x[x.Length - 1] != 0 && !float.IsNaN(x[x.Length - 1])))
                {
                    xValid = true;
                }

                if ((i < y.Length && y[i] != 0 && !float.IsNaN(y[i]))
                    || (i >= y.Length && y[y.Length - 1] != 0 && !float.IsNaN(y[y.Length - 1])))
                {
                    yValid = true;
                }

                if (xValid || yValid)
                {
                    // With no start pending, a true x wins even if y is also true on that bar.
                    // With a start pending, a true y wins and closes it. A true y with nothing
                    // pending is skipped, and a true x while a start is pending replaces that
                    // start. E.g. x=[1,0,1,0], y=[0,0,0,1], n=[10,11,12,13], m=[20,21,22,23] gives
                    // (2,12),(3,23): the start at bar 0 is replaced at bar 2 and closed at bar 3.
                    bool useStart;

                    // 所有的条件都为TRUE，且之前的条件也有TRUE的
                    if (moveTo && xValid)
                    {
                        moveTo = false; // 当且仅当多个条件都为TRUE时，只有第一个为MOVETO类型
                        useStart = true;
                    }
                    else if (!moveTo && yValid)
                    {
                        useStart = false;
                    }
                    else if (moveTo || !xValid)
                    {
                        continue;
                    }
                    else
                    {
                        // Drops the pending start, which is always the last point added, so the
                        // newer start takes its place.
                        e.PositionList.RemoveAt(e.PositionList.Count-1);
                        useStart = true;
                    }

                    if (useStart)
                    {
                        if (i < n.Length)
                        {
                            tempN = n[i];
                        }
                        else
                        {
                            tempN = n[n.Length - 1];
                        }

                        if (float.IsNaN(tempN))
                        {
                            // A NaN start price skips the bar and leaves no start pending, so the
                            // next valid x opens the segment.
                            moveTo = true;
                            continue;
                        }

                        e.PositionList.Add(new PositionElement(i,tempN));
                    }
                    else
                    {
                        if (i < m.Length)
                        {
                            tempY = m[i];
                        }
                        else
                        {
                            tempY = m[m.Length - 1];
                        }

                        // A NaN end price adds nothing and keeps the start pending, so a later
                        // true y can still close it.
                        if (!float.IsNaN(tempY))
                        {
                            e.PositionList.Add(new PositionElement(i,tempY));
                            moveTo = true;
                        }

                        
                    }
                }
            }

            // An odd count means the last start was never closed; removing it keeps the list as
            // whole start-end pairs.
            int COUNTPOINT = e.PositionList.Count;
            if (COUNTPOINT % 2 != 0)
            {
                e.PositionList.RemoveAt(COUNTPOINT - 1);
            }
        }

        /// <summary>
        /// A nonzero scalar cond, NaN included, puts a number at every bar from 0 to
        /// Functions.DATACOUNT() - 1, and a zero scalar makes the element Null. Otherwise each true
        /// bar of cond gets one point at its price. Numbers[k] is the value shown at
        /// PositionList[k], so the two lists always grow together.
        /// </summary>
        public static void DRAWNUMBER(float[] cond, float[] price, float[] number, int precision, IPaintingElement element)
        {
            NumberElement e = (NumberElement)element;
            e.Precision = precision;
            e.Numbers = new List<float>();
            e.PositionList = new List<PositionElement>();

            if (cond.Length == 1)
            {
                if (cond[0] != 0)
                {
                    e.PositionType = PositionType.SinglePoint;
                    int count = (int)Functions.DATACOUNT();
                    for (int i = 0; i < count; i++)
                    {
                        float dyValue = i < price.Length ? price[i] : price[price.Length - 1];
                        float numberValue = i < number.Length ? number[i] : number[number.Length - 1];
                        e.PositionList.Add(new PositionElement(i, dyValue));
                        e.Numbers.Add(numberValue);
                    }
                    return;
                }
                else
                {
                    e.PositionType = PositionType.Null;
                    return;
                }
            }
            else
            {
                e.PositionType = PositionType.DayLine;

                for (int i = 0; i < cond.Length; i++)
                {
                    if (cond[i] != 0 && !float.IsNaN(cond[i]))
                    {
                        float dyValue = i < price.Length ? price[i] : price[price.Length - 1];
                        float numberValue = i < number.Length ? number[i] : number[number.Length - 1];
                        e.PositionList.Add(new PositionElement(i, dyValue));
                        e.Numbers.Add(numberValue);
                    }
                }

                return;
            }
        }

        /// <summary>
        /// Chooses between a scalar and a per-bar cond as DRAWNUMBER does, keeping Lengths[k] and
        /// Slopes[k] alongside PositionList[k] for each point. d is stored as the extend tag
        /// unchanged.
        /// </summary>
        public static void DRAWSL(float[] cond, float[] price, float[] slopes, float[] length, int d, IPaintingElement element)
        {
            SLElement e = (SLElement)element;
            e.ExtendTag = d;

            e.PositionList = new List<PositionElement>();
            e.Lengths = new List<float>();
            e.Slopes = new List<float>();

            if (cond.Length == 1)
            {
                if (cond[0] != 0)
                {
                    e.PositionType = PositionType.SinglePoint;
                    int count = (int)Functions.DATACOUNT();
                    for (int i = 0; i < count; i++)
                    {
                        float dyValue = i < price.Length ? price[i] : price[price.Length - 1];
                        float lengthValue = i < length.Length ? length[i] : length[length.Length - 1];
                        float slopesValue = i < slopes.Length ? slopes[i] : slopes[slopes.Length - 1];
                        e.PositionList.Add(new PositionElement(i, dyValue));
                        e.Lengths.Add(lengthValue);
                        e.Slopes.Add(slopesValue);
                    }
                    return;
                }
                else
                {
                    e.PositionType = PositionType.Null;
                    return;
                }
            }
            else
            {
                e.PositionType = PositionType.DayLine;

                for (int i = 0; i < cond.Length; i++)
                {
                    if (cond[i] != 0 && !float.IsNaN(cond[i]))
                    {
                        float dyValue = i < price.Length ? price[i] : price[price.Length - 1];
                        float lengthValue = i < length.Length ? length[i] : length[length.Length - 1];
                        float slopesValue = i < slopes.Length ? slopes[i] : slopes[slopes.Length - 1];
                        
                        e.PositionList.Add(new PositionElement(i, dyValue));
                        e.Lengths.Add(lengthValue);
                        e.Slopes.Add(slopesValue);
                        
                    }
                }

                return;
            }
        }

        /// <summary>
        /// Places the same text at the price of each chosen bar, choosing bars as DRAWNUMBER does.
        /// </summary>
        public static void DRAWTEXT(float[] cond, float[] price, string text, IPaintingElement element)
        {
            TEXTElement e = (TEXTElement)element;
            e.Text = text;
            e.PositionList = new List<PositionElement>();
            // This type stays for a cond of any length other than one; an empty cond leaves an
            // empty list. The scalar path below replaces it.
            e.PositionType = PositionType.DayLine;

            if (cond.Length == 1)
            {
                if (cond[0] != 0)
                {
                    e.PositionType = PositionType.SinglePoint;
                    int count = (int)Functions.DATACOUNT();
                    for (int i = 0; i < count; i++)
                    {
                        float dyValue = i < price.Length ? price[i] : price[price.Length - 1];
                        e.PositionList.Add(new PositionElement(i, dyValue));
                    }
                    return;
                }
                else
                {
                    e.PositionType = PositionType.Null;
                    return;
                }
            }

            for (int i = 0; i < cond.Length; i++)
            {
                if (cond[i] != 0 && !float.IsNaN(cond[i]))
                {
                    float dyValue = i < price.Length ? price[i] : price[price.Length - 1];
                    e.PositionList.Add(new PositionElement(i, dyValue));
                }
            }
        }

        /// <summary>
        /// Only the last value of cond decides, and the point is (x, y) as given rather than a bar
        /// index and price. type 0 selects the main frame and any other value the child frame. A
        /// last value of 0 or NaN then overrides either with Null and leaves Text unset.
        /// </summary>
        public static void DRAWTEXTEX(float[] cond, int type, float x, float y, string text, IPaintingElement element)
        {
            TEXTElement e = (TEXTElement)element;
            e.PositionList = new List<PositionElement>();
        	e.Align = 0;
			float dyValue = cond[cond.Length - 1];

			if (type == 0) // 如果是主图
			{
				e.PositionType = PositionType.DayLineMainFrame;
			}
			else
			{
				e.PositionType = PositionType.DayLineChildFrame;
			}

			if (dyValue != 0 && !float.IsNaN(dyValue))
			{
                PositionElement posElement = new PositionElement(x, y);
                e.PositionList.Add(posElement);

				e.Text = text;
				return;
			}

			e.PositionType = PositionType.Null;
        }

        /// <summary>
        /// A scalar cond works as in DRAWNUMBER. In the per-bar path, Line1 and Line2 get a value
        /// for every bar of cond whether or not it is true, while PositionList gets only the true
        /// bars. The lines are therefore indexed by bar and not by point, e.g. cond=[0,1,1] fills
        /// three values in each line but only two positions.
        /// </summary>
        public static void FILLRGN(float[] cond, float[] price1, float[] price2, IPaintingElement element)
        {
            FILLRGNElement e = (FILLRGNElement)element;
            e.Line1 = new List<float>();
            e.Line2 = new List<float>();
            e.PositionList = new List<PositionElement>();

            if (cond.Length == 1)
            {
                if (cond[0] != 0)
                {
                    e.PositionType = PositionType.SinglePoint;
                    int count = (int)Functions.DATACOUNT();

                    for (int i = 0; i < count; i++)
                    {
                        float dyValue1 = i < price1.Length ? price1[i] : price1[price1.Length - 1];
                        float dyValue2 = i < price2.Length ? price2[i] : price2[price2.Length - 1];
                        e.PositionList.Add(new PositionElement(i, dyValue1));
                        e.Line1.Add(dyValue1);
                        e.Line2.Add(dyValue2);
                    }
                    return;
                }
                else
                {
                    e.PositionType = PositionType.Null;
                    return;
                }
            }
            else
            {
                e.PositionType = PositionType.DayLine;

                for (int i = 0; i < cond.Length; i++)
                {
                    float dyValue1 = i < price1.Length ? price1[i] : price1[price1.Length - 1];
                    float dyValue2 = i < price2.Length ? price2[i] : price2[price2.Length - 1];
                    e.Line1.Add(dyValue1);
                    e.Line2.Add(dyValue2);
                    if (cond[i] != 0 && !float.IsNaN(cond[i]))
                    {
                        e.PositionList.Add(new PositionElement(i, dyValue1));
                    }
                }
            }
        }

        /// <summary>
        /// Draws a candle for every bar from 0 to Functions.DATACOUNT() - 1, with no condition.
        /// Opens, Highs, Lows and Closes hold each bar's values by index, and every position
        /// carries height 0. Tag is 0 when type is 0 and 1 for anything else.
        /// </summary>
        public static void KLINE(float[] o, float[] h, float[] l, float[] c, int type, IPaintingElement element)
        {
            KLINEElement e = (KLINEElement)element;
            e.PositionList = new List<PositionElement>();
            e.Opens = new List<float>();
            e.Highs = new List<float>();
            e.Lows = new List<float>();
            e.Closes = new List<float>();

            int count = (int)Functions.DATACOUNT();

            e.PositionType = PositionType.SinglePoint;
            e.Tag = type == 0 ? type : 1;

            for (int i = 0; i < count; i++)
            {
                float dyValueO = i < o.Length ? o[i] : o[o.Length - 1];
                float dyValueH = i < h.Length ? h[i] : h[h.Length - 1];
                float dyValueL = i < l.Length ? l[i] : l[l.Length - 1];
                float dyValueC = i < c.Length ? c[i] : c[c.Length - 1];

                e.Opens.Add(dyValueO);
                e.Highs.Add(dyValueH);
                e.Lows.Add(dyValueL);
                e.Closes.Add(dyValueC);

                e.PositionList.Add(new PositionElement(i, 0));
            }
        }

        /// <summary>
        /// A scalar cond works as in POLYLINE. In the per-bar path, each true bar i after bar 0
        /// adds two points, bar i-1 then bar i, so the list is a run of two-point segments; a true
        /// bar 0 has no predecessor and adds nothing. E.g. cond=[0,1,1], price=[5,6,7] gives
        /// (0,5),(1,6),(1,6),(2,7).
        /// </summary>
        public static void PARTLINE(float[] cond, float[] price, IPaintingElement element)
        {
            PARTLINEElement e = (PARTLINEElement)element;
            e.PositionList = new List<PositionElement>();

            if (cond.Length == 1)
            {
                if (cond[0] != 0)
                {
                    e.PositionType = PositionType.SinglePoint;
                    int count = (int)Functions.DATACOUNT();
                    for (int i = 0; i < count; i++)
                    {
                        float dyValue = i < price.Length ? price[i] : price[price.Length - 1];
                        e.PositionList.Add(new PositionElement(i, dyValue));
                    }
                    return;
                }
                else
                {
                    e.PositionType = PositionType.Null;

                    return;
                }
            }
            else
            {
                e.PositionType = PositionType.DayLine;

                for (int i = 0; i < cond.Length; i++)
                {
                    if (cond[i] != 0 && !float.IsNaN(cond[i]))
                    {
                        float dyValue = i < price.Length ? price[i] : price[price.Length - 1];
                        if (i > 0)
                        {
                            int indexBef = i - 1;
                            float dyBef = indexBef < price.Length ? price[indexBef] : price[price.Length-1];
                            e.PositionList.Add(new PositionElement(indexBef, dyBef));
                        }
                        else if (i == 0)
                        {
                            continue;
						}  

                        e.PositionList.Add(new PositionElement(i, dyValue));
                    }
                }
            }
        }

        /// <summary>
        /// A nonzero scalar cond, NaN included, puts a point at the price of every bar from 0 to
        /// Functions.DATACOUNT() - 1, and a zero scalar makes the element Null. Otherwise each bar
        /// whose cond is nonzero and not NaN adds one point, in bar order.
        /// </summary>
        public static void POLYLINE(float[] cond, float[] price, IPaintingElement element)
        {
            POLYLINEElement e = (POLYLINEElement)element;
            e.PositionList = new List<PositionElement>();

            if (cond.Length == 1)
            {
                if (cond[0] != 0)
                {
                    e.PositionType = PositionType.SinglePoint;
                    int count = (int)Functions.DATACOUNT();
                    for (int i = 0; i < count; i++)
                    {
                        float dyValue = i < price.Length ? price[i] : price[price.Length - 1];
                        e.PositionList.Add(new PositionElement(i, dyValue));
                    }
                    return;
                }
                else
                {
                    e.PositionType = PositionType.Null;

                    return;
                }
            }
            else
            {
                e.PositionType = PositionType.DayLine;

                for (int i = 0; i < cond.Length; i++)
                {
                    if (cond[i] != 0 && !float.IsNaN(cond[i]))
                    {
                        float dyValue = i < price.Length ? price[i] : price[price.Length - 1];
                        e.PositionList.Add(new PositionElement(i, dyValue));
                    }
                }
            }
        }

        /// <summary>
        /// Chooses bars as POLYLINE does. Each point sits at price1, and Price2[k] holds price2 for
        /// the bar of PositionList[k].
        /// </summary>
        public static void STICKLINE(float[] cond, float[] price1, float[] price2, int width, int empty, IPaintingElement element)
        {
            STICKLINEElement e = (STICKLINEElement)element;
            e.Price2 = new List<float>();
            e.PositionList = new List<PositionElement>();
            // Type is 0 only when empty is 0 and 1 otherwise; a negative width is raised to 0.
            e.Type = empty == 0 ? empty : 1;
            e.StickWidth = width >= 0 ? width : 0;

            if (cond.Length == 1)
            {
                if (cond[0] != 0)
                {
                    e.PositionType = PositionType.SinglePoint;
                    int count = (int)Functions.DATACOUNT();
                    for (int i = 0; i < count; i++)
                    {
                        float dyValue1 = i < price1.Length ? price1[i] : price1[price1.Length - 1];
                        float dyValue2 = i < price2.Length ? price2[i] : price2[price2.Length - 1];
                        e.PositionList.Add(new PositionElement(i, dyValue1));
                        e.Price2.Add(dyValue2);
                    }
                    return;
                }
                else
                {
                    e.PositionType = PositionType.Null;

                    return;
                }
            }
            else
            {
                e.PositionType = PositionType.DayLine;

                for (int i = 0; i < cond.Length; i++)
                {
                    if (cond[i] != 0 && !float.IsNaN(cond[i]))
                    {
                        float dyValue1 = i < price1.Length ? price1[i] : price1[price1.Length - 1];
                        float dyValue2 = i < price2.Length ? price2[i] : price2[price2.Length - 1];
                        e.PositionList.Add(new PositionElement(i, dyValue1));
                        e.Price2.Add(dyValue2);
                    }
                }
            }
        }

        /// <summary>
        /// Chooses bars as POLYLINE does but records only the bar index, with height 0 for every
        /// point.
        /// </summary>
        public static void VERTLINE(float[] cond, IPaintingElement element)
        {
            VERTLINEElement e = (VERTLINEElement)element;
            e.PositionList = new List<PositionElement>();

            if (cond.Length == 1)
            {
                if (cond[0] != 0)
                {
                    e.PositionType = PositionType.SinglePoint;
                    int count = (int)Functions.DATACOUNT();

                    for (int i = 0; i < count; i++)
                    {

                        e.PositionList.Add(new PositionElement(i, 0));
                    }
                    return;
                }
                else
                {
                    e.PositionType = PositionType.Null;
                    return;
                }
            }
            else
            {

                e.PositionType = PositionType.DayLine;

                for (int i = 0; i < cond.Length; i++)
                {
                    if (cond[i] != 0 && !float.IsNaN(cond[i]))
                    {
                        e.PositionList.Add(new PositionElement(i, 0));
                    }
                }
            }
        }
    }
}
