/*
 * Evaluates the formula functions of a stock indicator engine over float series, one value per
 * bar, with NaN marking a bar that has no value. Five static fields hold the current security, bar
 * period, bonus mode and date range. The quote, date and finance functions pass these fields, with
 * Signal.useRealData, to Globals.dataProvider, so callers must set them before calling HIGH,
 * CLOSE, DATE and the like, and each call reads whatever was set last. The transforming functions
 * take series from those calls or from each other and usually return new arrays, but several, such
 * as FRACPART, FILTER and REF with one offset, write into the array they are given. DATACOUNT
 * sizes the bar-index functions by fetching HIGH, and string, colour and system-parameter helpers
 * complete the set.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using BRITEZA.IndexCenterCore.Common;
using BRITEZA.IDataProvision;
namespace BRITEZA.IndexCenterCore
{
    /// <summary>
    /// Every member is static and there are no instances, so the fields below are one set of
    /// settings shared by every caller, and a change made for one evaluation is seen by the next.
    /// </summary>
    public class Functions
    {
        /// <summary>
        /// Bar period that the quote and date functions pass to the data provider; DAY, MONTH and
        /// YEAR return null when its integer value is from 2 to 7.
        /// </summary>
        static DATA_TYPE type = DATA_TYPE.DAILY_LINE;
        /// <summary>
        /// 当前操作证券类型
        /// </summary>
        public static DATA_TYPE DataType
        {
            get { return type; }
            set { type = value; }
        }

        /// <summary>
        /// Security whose data every quote, date and finance call requests. It starts as null;
        /// MARKETLABEL, MARKETNAME and STKLABEL test for null, while the data functions pass it to
        /// the provider unchecked.
        /// </summary>
        static StockInfo s;
        /// <summary>
        /// 当前操作的证券
        /// </summary>
        public static StockInfo StockInfo
        {
            get { return s; }
            set { s = value; }
        }

        /// <summary>
        /// Bonus mode, passed only with GetQuoteData, so it affects HIGH, LOW, OPEN, CLOSE, VOL and
        /// AMOUNT but not the date arrays or the finance values.
        /// </summary>
        static StockBonusType bonusType;
        /// <summary>
        /// 当前证券操作权限
        /// </summary>
        public static StockBonusType BonusType
        {
            get { return bonusType; }
            set { bonusType = value; }
        }

        /// <summary>
        /// Start of the requested range, passed unchanged with endDate to both GetQuoteData and
        /// GetDateArray, so price and date requests use the same range.
        /// </summary>
        static long beginDate;
        public static long BeginDate
        {
            get { return Functions.beginDate; }
            set { Functions.beginDate = value; }
        }

        /// <summary>
        /// End of the requested range, used together with beginDate in every provider request that
        /// takes a range.
        /// </summary>
        static long endDate;
        public static long EndDate
        {
            get { return Functions.endDate; }
            set { Functions.endDate = value; }
        }

        #region 辅助函数
        /// <summary>
        /// 将TransferDataItem数组转换为数值数组
        /// </summary>
        /// <param name="t">初始数组</param>
        /// <returns></returns>
        private static float[] TransDataItemToFloat(TransferDataItem[] t)
        {
            // Copies each item's value into a new array of the same length; a null input gives
            // null rather than an empty array.
            if (t == null)
                return null;
            float[] r = new float[t.Length];
            for (int i = 0; i < t.Length; i++)
                r[i] = t[i].value;
            return r;
        }

        /// <summary>
        /// 将 NANDatum 首行的 n-1 个元素自动替换成NAN,用于由于函数调用造成数组头部之后元素的取值问题
        /// </summary>
        /// <param name="t">初始数组</param>
        /// <param name="n">元素替换个数</param>
        /// <returns></returns>
        private static float[] GiveNanInHeader(float[] t, int n)
        {
            // Writes NaN into the first n-1 slots of the given array itself and returns that same
            // array, so a caller that passes its input sees it changed. An n of 0 or 1 writes
            // nothing, and an n-1 larger than the array length throws IndexOutOfRangeException.
            for (int i = 0; i < n - 1; i++)
                t[i] = float.NaN;
            return t;
        }
        #endregion

        #region 转调数据函数

        /// <summary>
        /// Each quote function asks the provider for one named field of the current security, using
        /// the shared period, bonus mode, range and Signal.useRealData; the result may be null,
        /// which TR and DATACOUNT check for.
        /// </summary>
        public static float[] HIGH()
        {
            return Globals.dataProvider.GetQuoteData(s, "high", bonusType, type, beginDate, endDate, Signal.useRealData);
        }
        public static float[] AMOUNT()
        {
            return Globals.dataProvider.GetQuoteData(s, "amount", bonusType, type, beginDate, endDate, Signal.useRealData);
        }
        public static float[] LOW()
        {
            return Globals.dataProvider.GetQuoteData(s, "low", bonusType, type, beginDate, endDate, Signal.useRealData);
        }
        public static float[] OPEN()
        {
            return Globals.dataProvider.GetQuoteData(s, "open", bonusType, type, beginDate, endDate, Signal.useRealData);
        }
        /// <summary>
        /// TR uses this close series for the previous close, and ISUP, ISDOWN and ISEQUAL each
        /// fetch it together with OPEN and index both by the same bar.
        /// </summary>
        public static float[] CLOSE()
        {
            return Globals.dataProvider.GetQuoteData(s, "close", bonusType, type, beginDate, endDate, Signal.useRealData);
        }
        public static float[] VOL()
        {
            return Globals.dataProvider.GetQuoteData(s, "vol", bonusType, type, beginDate, endDate, Signal.useRealData);
        }


        /// <summary>
        /// 股本相关财务信息
        /// </summary>
        /// <param name="data_id"></param>
        /// <param name="report_type"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public static float FINANCE(int data_id, int report_type, int offset)
        {

            // When both arguments are -1, the latest value of data_id is asked for first; if the
            // provider has none, the code falls through and checks -1 as a report type like any
            // other.
            if ((report_type == -1) && ((offset == -1)))
            {
                TransferDataItem latest = Globals.dataProvider.GetLatestQuoteFinanceData(s, data_id);
                if (latest != null)
                {
                    return latest.value;
                }
            }
            // An integer that is not one of REPORT_TYPE's values returns 0, the same value that a
            // missing item returns below.
            if (!Enum.IsDefined(typeof(REPORT_TYPE), (REPORT_TYPE)report_type))
            {
                return 0;
            }
            // This local shadows the static period field; only the report type goes to
            // GetQuoteFinanceData, and offset is passed through unchanged.
            REPORT_TYPE type = (REPORT_TYPE)report_type;
            TransferDataItem item = Globals.dataProvider.GetQuoteFinanceData(s, data_id, type, offset);
            if (item != null)
            {
                return item.value;
            }
            return 0;
        }
        #endregion

        #region 数学函数

        /// <summary>
        /// Builds a new array of the same length, applies the System.Math routine to each element
        /// in double precision and narrows back to float, with NaN staying NaN; in this group only
        /// FRACPART writes into its input instead.
        /// </summary>
        public static float[] SIN(float[] x)
        {
            float[] r = new float[x.Length];
            for (int i = 0; i < x.Length; i++)
                r[i] = (float)Math.Sin(x[i]);
            return r;
        }
        public static float[] TAN(float[] x)
        {
            float[] r = new float[x.Length];
            for (int i = 0; i < x.Length; i++)
                r[i] = (float)Math.Tan(x[i]);
            return r;
        }
        public static float[] COS(float[] x)
        {
            float[] r = new float[x.Length];
            for (int i = 0; i < x.Length; i++)
                r[i] = (float)Math.Cos(x[i]);
            return r;
        }
        /// <summary>
        /// Inputs outside -1 to 1 give NaN, as Math.Asin does; ACOS behaves the same way.
        /// </summary>
        public static float[] ASIN(float[] x)
        {
            float[] r = new float[x.Length];
            for (int i = 0; i < x.Length; i++)
                r[i] = (float)Math.Asin(x[i]);
            return r;
        }
        public static float[] ATAN(float[] x)
        {
            float[] r = new float[x.Length];
            for (int i = 0; i < x.Length; i++)
                r[i] = (float)Math.Atan(x[i]);
            return r;
        }
        public static float[] ACOS(float[] x)
        {
            float[] r = new float[x.Length];
            for (int i = 0; i < x.Length; i++)
                r[i] = (float)Math.Acos(x[i]);
            return r;
        }
        public static float[] ABS(float[] x)
        {
            float[] r = new float[x.Length];
            for (int i = 0; i < x.Length; i++)
                r[i] = Math.Abs(x[i]);
            return r;
        }
        /// <summary>
        /// Rounds toward positive infinity, so -2.5 gives -2, where FLOOR gives -3 for the same
        /// value.
        /// </summary>
        public static float[] CEILING(float[] x)
        {
            float[] r = new float[x.Length];
            for (int i = 0; i < x.Length; i++)
                r[i] = (float)Math.Ceiling(x[i]);
            return r;
        }
        public static float[] FLOOR(float[] x)
        {
            float[] r = new float[x.Length];
            for (int i = 0; i < x.Length; i++)
                r[i] = (float)Math.Floor(x[i]);
            return r;
        }
        /// <summary>
        /// Large inputs overflow to positive infinity when narrowed to float; for example, 100
        /// does, since e to the 100th exceeds float's range.
        /// </summary>
        public static float[] EXP(float[] x)
        {
            float[] r = new float[x.Length];
            for (int i = 0; i < x.Length; i++)
                r[i] = (float)Math.Exp(x[i]);
            return r;
        }
        public static float[] FRACPART(float[] x)
        {
            // Unlike its neighbours, this works in place: the caller's array is the one returned.
            for (int i = 0; i < x.Length; i++)
            {
                // The part after the integer part is written back into the caller's array, sign
                // kept. Example: 3.75 gives 0.75, -2.5 gives -0.5 and a whole number gives 0.
                x[i] = x[i] - (float)Math.Truncate(x[i]);
            }
            return x;
        }
        /// <summary>
        /// Truncates toward zero, so -2.5 gives -2, the same split that FRACPART uses.
        /// </summary>
        public static float[] INTPART(float[] x)
        {
            float[] r = new float[x.Length];
            for (int i = 0; i < x.Length; i++)
                r[i] = (float)Math.Truncate(x[i]);
            return r;
        }
        /// <summary>
        /// Natural log: 0 gives negative infinity and a negative value gives NaN.
        /// </summary>
        public static float[] LN(float[] x)
        {
            float[] r = new float[x.Length];
            for (int i = 0; i < x.Length; i++)
                r[i] = (float)Math.Log(x[i]);
            return r;
        }
        /// <summary>
        /// Base-10 log with the same edge cases as LN; 1000 gives 3.
        /// </summary>
        public static float[] LOG(float[] x)
        {
            float[] r = new float[x.Length];
            for (int i = 0; i < x.Length; i++)
                r[i] = (float)Math.Log10(x[i]);
            return r;
        }

        /// <summary>
        /// The result is as long as the longer input, and once the shorter input runs out its last
        /// element is reused, so a one-element array acts as a scalar. Example: x = [1, 5, 2], y =
        /// [3] gives [3, 5, 3]. An empty input paired with a longer one throws at index -1, and a
        /// NaN in either input gives NaN for that bar.
        /// </summary>
        public static float[] MAX(float[] x, float[] y)
        {
            int length = (x.Length > y.Length) ? x.Length : y.Length;
            float[] r = new float[length];
            for (int i = 0; i < length; i++)
            {
                float xf = 0, yf = 0;
                if (i >= x.Length) xf = x[x.Length - 1];
                else xf = x[i];
                if (i >= y.Length) yf = y[y.Length - 1];
                else yf = y[i];
                r[i] = Math.Max(xf, yf);
            }
            return r;
        }
        /// <summary>
        /// Same length and padding rule as MAX; x = [1, 5, 2], y = [3] gives [1, 3, 2].
        /// </summary>
        public static float[] MIN(float[] x, float[] y)
        {
            int length = (x.Length > y.Length) ? x.Length : y.Length;
            float[] r = new float[length];
            for (int i = 0; i < length; i++)
            {
                float xf = 0, yf = 0;
                if (i >= x.Length) xf = x[x.Length - 1];
                else xf = x[i];
                if (i >= y.Length) yf = y[y.Length - 1];
                else yf = y[i];
                r[i] = Math.Min(xf, yf);
            }
            return r;
        }
        /// <summary>
        /// Raises each element to one scalar power; a negative base with a fractional power gives
        /// NaN, as Math.Pow does.
        /// </summary>
        public static float[] POW(float[] x, float n)
        {
            float[] r = new float[x.Length];
            for (int i = 0; i < r.Length; i++)
                r[i] = (float)Math.Pow(x[i], n);
            return r;
        }

        public static float[] SGN(float[] x)
        {
            float[] r = new float[x.Length];
            // Math.Sign gives -1, 0 or 1; a NaN value, on which it would throw, stays NaN.
            for (int i = 0; i < r.Length; i++)
                r[i] = float.IsNaN(x[i]) ? float.NaN : Math.Sign(x[i]);
            return r;
        }
        /// <summary>
        /// Negative inputs are clamped to 0 before the root, so -4 gives 0 rather than NaN; a NaN
        /// fails the comparison and stays NaN.
        /// </summary>
        public static float[] SQRT(float[] x)
        {
            float[] r = new float[x.Length];
            for (int i = 0; i < r.Length; i++)
                r[i] = (float)Math.Sqrt(x[i] < 0 ? 0 : x[i]);
            return r;
        }
        /// <summary>
        /// Uses C#'s % remainder, which keeps the sign of the dividend: 7 % 3 gives 1 and -7 % 3
        /// gives -1, while an n of 0 gives NaN.
        /// </summary>
        public static float[] MOD(float[] x, float n)
        {
            float[] r = new float[x.Length];
            for (int i = 0; i < r.Length; i++)
                r[i] = x[i] % n;
            return r;
        }
        public static float RAND(float n)
        {
            // n is truncated to int for Random.Next, so 5.9 behaves as 5 and the values come from
            // 1 to 4; a negative n makes Random.Next throw ArgumentOutOfRangeException. The result
            // is one scalar, not a series.
            System.Random rnd = new Random(Environment.TickCount);
            int r = 0;
            do
            {
                // Random.Next(n) returns values from 0 to n-1 and 0 is rejected; below 2 there is
                // no other value, so 0 is returned. The generator is seeded from the tick count, so
                // calls within the same tick repeat.
                r = rnd.Next((int)n);
            } while (r == 0 && n > 1);
            return r;
        }
        /// <summary>
        /// Negates each element into a new array, so 3 gives -3 and NaN stays NaN.
        /// </summary>
        public static float[] REVERSE(float[] x)
        {
            float[] r = new float[x.Length];
            for (int i = 0; i < x.Length; i++)
                r[i] = 0 - x[i];
            return r;
        }
        /// <summary>
        /// Math.Round without a mode rounds midpoints to the nearest even integer: 2.5 gives 2 and
        /// 3.5 gives 4.
        /// </summary>
        public static float[] ROUND(float[] x)
        {
            float[] r = new float[x.Length];
            for (int i = 0; i < x.Length; i++)
                r[i] = (float)Math.Round(x[i]);
            return r;
        }

        #endregion

        #region 常用函数

        /// <summary>
        /// 命令满足条件后持续n天，用于计算连续满足条件n天以及之类的情况，比如条件满足去除后仍然延续几天。
        /// </summary>
        /// <param name="x">逻辑数据序列</param>
        /// <param name="n">持续周期</param>
        /// <returns></returns>
        public static float[] BACKSET(float[] x, int n)
        {
            if (n <= 0)
                return x;
            float[] result = new float[x.Length];

            // The result starts at 0 with NaN in its first n-1 slots. Each bar whose rounded value
            // is nonzero then writes 1 into itself and into the n-1 bars before it, so a 1 can
            // replace a header NaN. Example: x = [0, 0, 1, 0], n = 2 gives [NaN, 1, 1, 0].
            result = GiveNanInHeader(result, n);   //给header中 n-1 个数赋 NAN

            for (int i = 0; i < x.Length; i++)
            {
                // The rounding is written back into the caller's array, and a NaN counts as
                // nonzero here, since NaN != 0 is true.
                x[i] = (float)Math.Round(x[i]);
                if (x[i] != 0)
                {
                    for (int j = 0; j < n; j++)
                    {
                        // Keeps the backward fill from running past the first bar.
                        if (i >= j)
                            result[i - j] = 1;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// 统计到当前位置的有效K线数(函数名前加NAN，表示计算中会取NAN值做为计数基数，比较和其它函数计算时不取)
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public static float[] BARSCOUNT(float[] x)
        {
            // Counts the non-NaN bars so far; NaN bars get NaN and do not advance the count.
            // Example: [NaN, 5, 7] gives [NaN, 1, 2].
            float[] result = new float[x.Length];
            int count = 0;

            for (int i = 0; i < x.Length; i++)
            {
                //增加对NAN的处理
                if (float.IsNaN(x[i]))
                { result[i] = float.NaN; continue; }

                count++;
                result[i] = count;
            }
            return result;
        }
        /// <summary>
        /// BARSLAST计算上一次条件成立位置到当前的周期
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public static float[] BARSLAST(float[] x)
        {
            // count is the number of bars since the most recent nonzero bar; before any nonzero
            // bar it counts from the start, so [0, 1, 0, 0] gives [1, 0, 1, 2]. A NaN bar leaves
            // count unchanged.
            float[] result = new float[x.Length];
            int count = 0;
            for (int i = 0; i < x.Length; i++)
            {
                //增加对NAN的处理
                if (float.IsNaN(x[i]))
                { result[i] = float.NaN; continue; }

                if (x[i] != 0)
                {
                    result[i] = 0;
                    count = 0;
                }
                else
                {
                    count++;
                    result[i] = count;
                }
            }
            return result;
        }
        /// <summary>
        /// BARSLASTCOUNT统计连续满足条件的周期数
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public static float[] BARSLASTCOUNT(float[] x)
        {
            // Length of the current run of nonzero bars: [1, 1, 0, 1] gives [1, 2, 0, 1], and a
            // NaN bar neither extends nor breaks the run.
            float[] result = new float[x.Length];
            int count = 0;
            for (int i = 0; i < x.Length; i++)
            {
                //增加对NAN的处理
                if (float.IsNaN(x[i]))
                { result[i] = float.NaN; continue; }
                if (x[i] == 0)
                {
                    result[i] = 0;
                    count = 0;
                }
                else
                {
                    count++;
                    result[i] = count;
                }
            }
            return result;
        }
        /// <summary>
        /// BARSSINCE 第一个条件成立位置到当前的周期
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public static float[] BARSSINCE(float[] x)
        {
            // Once the first nonzero bar is seen, flag stays set, and each later non-NaN bar gets
            // a count that starts at 0 on that bar and rises by one per non-NaN bar, whatever the
            // later values are; earlier bars are NaN. Example: [0, 0, 1, 0, 1] gives [NaN, NaN, 0,
            // 1, 2].
            float[] result = new float[x.Length];
            int count = 0;
            bool flag = false;
            for (int i = 0; i < x.Length; i++)
            {
                //增加对NAN的处理
                if (float.IsNaN(x[i]))
                { result[i] = float.NaN; continue; }
                if (x[i] != 0 && !flag)
                    flag = true;
                if (flag)
                {
                    result[i] = count;
                    count++;
                }
                else
                {
                    result[i] = float.NaN;
                }
            }
            return result;
        }
        /// <summary>
        /// 将最后1个数据作为指定的数值返回,返回最后一个参数 一定程度上等效于t常量
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public static float CONST(float[] x)
        {
            if (x == null || x.Length == 0)
                return float.NaN;
            return x[x.Length - 1];
        }
        /// <summary>
        /// 统计满足条件的 周期数 n参数是统计周期 计算x满足条件的周期所有数,n为0时 统计所有的
        /// </summary>
        /// <param name="x"></param>
        /// <param name="n"></param>
        /// <returns></returns>
        public static float[] COUNT(float[] x, int n)
        {
            // Keeps a running tally over a sliding window: each bar adds 1 when it is nonzero and
            // removes the bar n places back when that bar was nonzero and not NaN. Example: x =
            // [1, 0, 1, 1], n = 2 gives [1, 1, 1, 2].
            float[] result = new float[x.Length];
            if (n == 0)
                n = x.Length;
            int count = 0;

            for (int i = 0; i < x.Length; i++)
            {
                //增加对NAN的处理
                if (float.IsNaN(x[i]))
                { result[i] = float.NaN; continue; }
                if (i >= n)
                {
                    if (!(float.IsNaN(x[i - n])) && (x[i - n] != 0))
                        count--;
                }
                if (x[i] != 0)
                    count++;
                result[i] = count;
            }


            return result;
        }
        /// <summary>
        /// 返回K线序列总数-当前所指向的索引值，这个索引值从1开始,此标识放到最后来处理
        /// </summary>
        /// <returns></returns>
        public static float[] CURRBARSCOUNT()
        {
            // Sized by DATACOUNT, which fetches HIGH; the first bar gets the bar count and the
            // last gets 1, so 3 bars give [3, 2, 1].
            int n = (int)DATACOUNT();
            float[] result = new float[n];

            for (int i = 0; i < n; i++)
            {
                result[i] = (n - i);
            }
            return result;
        }
        /// <summary>
        /// 求x和y的动态移动平均,函数使用 a：权重 且 Y=A*X+(1-A)*Y' 
        /// </summary>
        /// <param name="x"></param>
        /// <param name="a"></param>
        /// <returns></returns>
        public static float[] DMA(float[] x, float a)
        {
            // Weights above 1 are clamped to 1, which makes each output equal its input, while a
            // weight of 0 or less returns null instead of a series.
            float weight = a;
            if (weight <= 0)
                return null;
            if (weight >= 1)
                weight = 1;
            float weight2 = 1.0f - weight;
            // Slots for NaN input bars, and for bars before the first non-NaN one, keep the
            // array's default 0 rather than NaN.
            float[] result = new float[x.Length];

            // p carries the previous smoothed value across NaN bars. It is seeded with the first
            // non-NaN input, and after that each bar mixes weight times the new value with 1 -
            // weight times p. Example: weight 0.5, x = [2, 4, 8] gives 2, 3, 5.5.
            float p = float.NaN;
            if ((x != null) && (x.Length > 0))
            {

                for (int i = 0; i < x.Length; i++)
                {
                    if (float.IsNaN(x[i]))
                        continue;
                    if (float.IsNaN(p))
                    {
                        p = x[i];
                    }
                    else
                    {
                        p = weight2 * p + x[i] * weight;
                    }

                    result[i] = p;
                }
            }
            return result;
        }
        /// <summary>
        /// 空函数用于画线连线
        /// </summary>
        /// <returns></returns>
        public static float DRAWNULL()
        {
             return float.NaN;
        }
        /// <summary>
        /// 返回x的n日指数平均 需要知道N是权重 平滑参数 y2= （2*x+n-1*y1）/（n+1）公式
        /// EMA(CLOSE,12) 表示12日指数平均价。 
        /// </summary>
        /// <param name="x"></param>
        /// <param name="n"></param>
        /// <returns></returns>
        public static float[] EMA(float[] x, int n)
        {
            // An n of 1 hands back the input array itself, and an n of 0 zeroes the caller's array
            // in place and returns it.
            if (n == 1) return x;
            if (n == 0) { Array.Clear(x, 0, x.Length); return x; }
            float weight = 0;   //权重

            // The smoothing weight is 2/(n+1), so n = 3 gives 0.5 and n = 12 gives about 0.1538;
            // DMA then seeds with the first valid value.
            weight = (float)2 / (n + 1);
            return DMA(x, weight);
        }
        /// <summary>
        /// 当条件满足第1次时，其后的n周期内不再有效，FILTER(MA(C,5)>10,10)连续满足MA(C,5)>10的条件时,只有第1个called "turn true"waveform.
        /// 
        /// </summary>
        /// <param name="x"></param>
        /// <param name="n"></param>
        /// <returns></returns>
        public static float[] FILTER(float[] x, int n)
        {
            // Works in place: scanning forward, each nonzero non-NaN bar zeroes the next n bars,
            // and because zeroed bars can no longer fire, a signal suppresses the signals after
            // it. Example: x = [1, 1, 1, 0, 1], n = 2 gives [1, 0, 0, 0, 1].
            for (int i = 0; i < x.Length; i++)
            {
                if ((x[i] != 0) && (!float.IsNaN(x[i])))
                {
                    for (int j = 1; j <= n; j++)
                    {
                        if (i + j >= x.Length)
                            break;
                        x[i + j] = 0;
                    }
                }
            }
            return x;
        }
        /// <summary>
        /// 同上，反方向
        /// </summary>
        /// <param name="x"></param>
        /// <param name="n"></param>
        /// <returns></returns>
        public static float[] FILTERX(float[] x, int n)
        {
            // The NaN header is written into the caller's array before the scan, so both this
            // change and the zeroing below reach the caller.
            x = GiveNanInHeader(x, n);   //给header中 n-1 个数赋 NAN

            // Scans from the last bar back, so the latest signal survives and zeroes the n bars
            // before it. Example: x = [1, 1, 1, 1], n = 2 becomes [NaN, 1, 1, 1] after the header,
            // then [NaN, 0, 0, 1].
            for (int i = x.Length - 1; i >= 0; i--)
            {
                if ((x[i] != 0) && (!float.IsNaN(x[i])))
                {
                    for (int j = 1; j <= n; j++)
                    {
                        if (i - j < 0)
                            break;
                        x[i - j] = 0;
                    }
                }
            }
            return x;
        }



        /// <summary>
        /// 指定连续N个数据之内指定数值的HHV，最大值,返回NANHHV(c,5)返回近5日收盘价的最高价。 
        /// </summary>
        /// <param name="x"></param>
        /// <param name="n"></param>
        /// <returns></returns>
        public static float[] HHV(float[] x, int n)
        {
            float[] result = new float[x.Length];

            if (n == 0)
            {
                n = x.Length;
            }
            // current is the running window maximum. A new value at or above it replaces it at
            // once; otherwise the window is rescanned only when the bar dropping out, n places
            // back, was at least current, which is when the maximum may be leaving. Before n bars
            // have passed, it is a plain running maximum. Example: x = [3, 1, 2, 0], n = 2 gives
            // [3, 3, 2, 2].
            float current = float.NaN;   //前一**，初始为nan,有效的不能是nan
            for (int i = 0; i < x.Length; i++)
            {
                //如果数据为nan,输出nan
                if (float.IsNaN(x[i]))
                    result[i] = float.NaN;
                else
                {
                    if (float.IsNaN(current))
                        current = x[i];
                    //当前数据大于等于之前的，重新赋值
                    if (x[i] >= current)
                        current = x[i];
                    else
                    {
                        if (i >= n)
                        {
                            if (x[i - n] >= current)
                            {
                                // The rescan covers bars i-n+1 through i, the n bars that make up
                                // the window now.
                                current = x[i - n + 1];
                                for (int j = i - n + 1; j <= i; j++)
                                {
                                    current = x[j] > current ? x[j] : current;
                                }
                            }
                        }
                    }
                    result[i] = current;
                }
            }
            return result;
        }
        /// <summary>
        /// N周期内最高值的位置,返回上一高点是N周期之前,0则是当前周期最高值
        /// </summary>
        /// <param name="x"></param>
        /// <param name="n"></param>
        /// <returns></returns>
        public static float[] HHVBARS(float[] x, int n)
        {
            float[] result = new float[x.Length];

            if (n == 0)
            {
                n = x.Length;
            }
            // Here current holds the index of the window maximum, kept as a float, and each output
            // is how many bars back that maximum lies. Because of >=, ties move current to the
            // later bar, and when the index itself drops out of the window it is rescanned.
            // Example: x = [3, 1, 2, 0], n = 2 gives [0, 1, 0, 1].
            float current = float.NaN;   //前一**，初始为nan,有效的不能是nan
            for (int i = 0; i < x.Length; i++)
            {
                //如果数据为nan,输出nan
                if (float.IsNaN(x[i]))
                    result[i] = float.NaN;
                else
                {
                    if (float.IsNaN(current))
                        current = i;
                    //当前数据大于等于之前的，重新赋值
                    if (x[i] >= x[(int)current])
                        current = i;
                    else
                    {
                        if (i >= n)
                        {
                            if ((i - n == (int)current))
                            {
                                // Stepping current to i-n+1 places it on the window's first bar
                                // before the scan compares each bar against it.
                                current++;
                                for (int j = i - n + 1; j <= i; j++)
                                {
                                    current = x[j] > x[(int)current] ? (float)j : current;
                                }
                            }
                        }
                    }
                    result[i] = i - (int)current;
                }
            }
            return result;
        }

        /// <summary>
        /// 计算近n周期中数值大于最后一个数值的周期数,返回数值超过参考面的天数
        /// </summary>
        /// <param name="x">待计算的数据序列</param>
        /// <param name="n">走过的周期数，并非0表示走过全部</param>
        /// <returns></returns>
        public static float[] HOD(float[] x, int n)
        {
            // With n above 0, bars before the window fills keep this NaN.
            float[] r = new float[x.Length];
            for (int i = 0; i < r.Length; i++)
                r[i] = float.NaN;
            Queue<float> q = new Queue<float>();
            // With n of 0, each bar is ranked against the whole series, later bars included: its
            // result is 1 plus the number of values greater than it.
            if (n == 0)
            {
                for (int i = 0; i < x.Length; i++)
                {
                    r[i] = 1;
                    foreach (float value in x)
                    {
                        if (value > x[i])
                            r[i]++;

                    }

                }
            }
            else

                for (int i = 0; i < x.Length; i++)
                {
                    // The queue holds the latest n values, and bars before it fills are skipped.
                    // Example: n = 3, x = [5, 3, 4] gives [NaN, NaN, 2], since only 5 exceeds 4.
                    q.Enqueue(x[i]);
                    if (q.Count > n)
                        q.Dequeue();
                    else if (q.Count < n)
                        continue;
                    r[i] = 1;
                    foreach (float value in q)
                    {
                        if (value > x[i])
                            r[i]++;

                    }

                }

            return r;
        }



        /// <summary>
        /// HHV函数的反方向版本
        /// </summary>
        /// <param name="x"></param>
        /// <param name="n"></param>
        /// <returns></returns>
        public static float[] LLV(float[] x, int n)
        {
            float[] result = new float[x.Length];

            if (n == 0)
            {
                n = x.Length;
            }
            // Mirror of HHV for the minimum: a strictly lower value replaces current, and the
            // window is rescanned when the value leaving was at or below current. Example: x = [1,
            // 3, 2, 4], n = 2 gives [1, 1, 2, 2].
            float current = float.NaN;   //前一**，初始为nan,有效的不能是nan
            for (int i = 0; i < x.Length; i++)
            {
                //如果数据为nan,输出nan
                if (float.IsNaN(x[i]))
                    result[i] = float.NaN;
                else
                {
                    if (float.IsNaN(current))
                        current = x[i];
                    //当前数据小于之前的，重新赋值
                    if (x[i] < current)
                        current = x[i];
                    else
                    {
                        if (i >= n)
                        {
                            //n几天前存在反向的低点，需要更改最小值，否则还用上次的
                            if (x[i - n] <= current)
                            {
                                current = x[i - n + 1];
                                for (int j = i - n + 1; j <= i; j++)
                                {
                                    current = x[j] < current ? x[j] : current;
                                }
                            }
                        }
                    }
                    result[i] = current;
                }
            }
            return result;
        }

        /// <summary>
        /// LLVBARS是HHVBARS的反向版本
        /// </summary>
        /// <param name="x"></param>
        /// <param name="n"></param>
        /// <returns></returns>
        public static float[] LLVBARS(float[] x, int n)
        {
            float[] result = new float[x.Length];

            if (n == 0)
            {
                n = x.Length;
            }
            // Index-tracking mirror of HHVBARS in which <= sends ties to the later bar. Example: x
            // = [1, 3, 0], n = 2 gives [0, 1, 0].
            float current = float.NaN;   //前一**，初始为nan,有效的不能是nan
            for (int i = 0; i < x.Length; i++)
            {
                //如果数据为nan,输出nan
                if (float.IsNaN(x[i]))
                    result[i] = float.NaN;
                else
                {
                    if (float.IsNaN(current))
                        current = i;
                    //当前数据小于等于之前的，重新赋值
                    if (x[i] <= x[(int)current])
                        current = i;
                    else
                    {
                        if (i >= n)
                        {
                            if ((i - n == (int)current))
                            {
                                current++;
                                for (int j = i - n + 1; j <= i; j++)
                                {
                                    current = x[j] < x[(int)current] ? (float)j : current;
                                }
                            }
                        }
                    }
                    result[i] = i - (int)current;

                }
            }
            return result;
        }

        /// <summary>
        /// 计算近n周期中数值小于最后一个数值的周期数,返回数值低于参考面的天数
        /// </summary>
        /// <param name="x">待计算的数据序列</param>
        /// <param name="n">走过的周期数</param>
        /// <returns></returns>
        public static float[] LOD(float[] x, int n)
        {
            // Unlike HOD, bars before the window fills still get a rank over the values seen so
            // far, and with n of 0 only the bars up to the current one count. Example: n = 3, x =
            // [5, 3, 4] gives [1, 1, 2].
            float[] r = new float[x.Length];
            Queue<float> q = new Queue<float>();
            for (int i = 0; i < x.Length; i++)
            {
                // The queue holds at most n values, or all of them when n is 0; 1 means no value in
                // the window is lower.
                if (n > 0 && q.Count == n)
                    q.Dequeue();
                q.Enqueue(x[i]);
                r[i] = 1;
                foreach (float value in q)
                {
                    if (value < x[i])
                        r[i]++;
                }
            }

            return r;
        }


        /// <summary>
        /// (C +C1...+Cn)/n
        /// </summary>
        /// <param name="x"></param>
        /// <param name="n"></param>
        /// <returns></returns>
        public static float[] MA(float[] x, int n)
        {
            float[] result = new float[x.Length];
            if (n == 0)
            {
                n = x.Length;
            }
            // Each window sum is taken afresh from bar i back over n bars, walking right to left,
            // and with n larger than the series this loop does not run. Example: x = [2, 4, 6], n
            // = 2 gives [NaN, 3, 5]; a NaN anywhere in a window makes that average NaN.
            for (int i = x.Length - 1; i >= n - 1; i--)
            {
                float sum = 0;
                for (int j = 0; j < n; j++)
                {
                    sum += x[i - j];
                }
                result[i] = sum / n;
            }
            for (int i = 0; i < n - 1; i++)
            {
                // Stops the NaN header at the end of the series when n-1 exceeds the length, so an
                // over-long n leaves every bar NaN.
                if (i == x.Length)
                    break;
                result[i] = float.NaN;
            }

            return result;
        }

        /// <summary>
        /// 阻引用函数 返回表达式M周期以前的值
        /// </summary>
        /// <param name="x">表达式</param>
        /// <param name="m">为0表示当前周期，这里的值如果大于0，表示之前的数据,来自(REF(VOL/(CAPITAL*10000),1))指标,由于传入的参数不同，会导致系列通用性受到限制</param>
        /// <returns></returns>
        public static float[] REF(float[] x, float[] m)
        {
            // The length of m picks one of two modes: a single offset shifts the whole series,
            // while several offsets give each bar its own. An empty m returns null.
            int n = 0;
            int length = m.Length;
            if (length == 1)
            {
                n = (int)m[0];
                if (n <= 0)
                    return x;
                // result is the caller's array, not a copy, so the shift is done in place and the
                // caller sees it.
                float[] result = x;
                if (result.Length == 1)
                {
                    result[0] = float.NaN;
                    return result;
                }
                // Copying from the end backward reads each source bar before it is overwritten.
                // Example: x = [1, 2, 3, 4], m = [2] gives [NaN, NaN, 1, 2].
                for (int i = (result.Length - 1); i >= n; i--)
                    result[i] = result[i - n];
                for (int i = 0; i < n && i < result.Length; i++)
                    result[i] = float.NaN;
                return result;
            }
            else if (length > 1)
            {
                // This mode sizes the output by m and reads x[i - m[i]] for each bar; an offset
                // that reaches before the first bar gives NaN. Example: x = [5, 6, 7], m = [0, 1,
                // 1] gives [5, 5, 6].
                float[] r = new float[length];
                for (int i = length - 1; i >= 0; i--)
                {
                    //如果传入的参数出现了NAN
                    if (float.IsNaN(m[i]))
                    {
                        r[i] = float.NaN; continue;
                    }
                    n = (int)m[i];
                    int index = i - n;
                    if (index >= 0)
                        r[i] = x[index];
                    else
                        r[i] = float.NaN;
                }
                return r;
            }
            return null;
        }

        /// <summary>
        /// 返回表达式在M周期后的值
        /// </summary>
        /// <param name="x"></param>
        /// <param name="n"></param>
        /// <returns></returns>
        public static float[] REFX(float[] x, int n)
        {
            // Writes into a new array, leaving the input alone.
            float[] data = new float[x.Length];

            if (data.Length == 1)
            {
                data[0] = float.NaN;
                return data;
            }

            for (int i = 0; i < data.Length; i++)
            {
                // Bars whose look-ahead reaches or passes the last bar take the last value, so the
                // tail repeats it. Example: x = [1, 2, 3, 4], n = 1 gives [2, 3, 4, 4].
                if ((i + n) < (data.Length - 1))
                {
                    data[i] = x[i + n];
                }
                else
                {
                    data[i] = x[data.Length - 1];
                }
            }
            return data;
        }
        /// <summary>
        /// 设置变量有效位数，只影响左右的数据表示方式，比如3.2456 ，SETVAL(x,1,2)也就是保留3.24，第二个参数是表示nan的赋值，第三个参数是有效位数，最后一个是真正赋值的变量。来自主力多空分析测试MA1，MA2指标
        /// </summary>
        /// <param name="x">逻辑判断数据列 当x！=0时 使用z数据序列</param>
        /// <param name="y"></param>
        /// <param name="n"></param>
        /// <param name="z"></param>
        /// <returns></returns>
        public static float[] SETVAL(float[] x, float[] y, int n, float[] z)
        {

            // y and z are each read as a scalar when they have one element and as a per-bar series
            // otherwise; x decides which of them a bar takes, and bars that are not filled stay
            // NaN.
            int c = x.Length;
            int zLength = z.Length;
            int yLength = y.Length;
            float[] r = new float[c];
            for (int i = 0; i < c; i++)
                r[i] = float.NaN;
            // An n of 0 picks z for true bars and y for the rest, bar by bar.
            if (n == 0)
            {
                for (int i = 0; i < c; i++)
                {
                    if ((x[i] != 0) && (!float.IsNaN(x[i])))
                    {
                        if (zLength > 1)
                            r[i] = z[i];
                        else
                            r[i] = z[0];
                    }
                    else
                    {
                        if (y.Length > 1)
                            r[i] = y[i];
                        else
                            r[i] = y[0];
                    }
                }

            }
            else if (n > 0)
            {
                // For positive n, a true bar writes z into itself and into the n bars after it,
                // and a false bar takes y only if an earlier span has not already filled it.
                // Example: n = 1, x = [1, 0, 0], z = [9], y = [0] gives [9, 9, 0].
                for (int i = 0; i < c; i++)
                {
                    if ((x[i] != 0) && (!float.IsNaN(x[i])))
                    {
                        if (zLength > 1)
                        {
                            for (int j = 0; j < (n + 1); j++)
                            {
                                if ((i + j) >= c)
                                    break;
                                r[i + j] = z[i + j];
                            }
                        }
                        else
                        {
                            for (int j = 0; j < (n + 1); j++)
                            {
                                if ((i + j) >= c)
                                    break;
                                r[i + j] = z[0];
                            }
                        }
                    }
                    else
                    {
                        if (float.IsNaN(r[i]))
                        {
                            // This branch tests y.Length against i, so a y shorter than the series
                            // supplies y[0] for the bars beyond its end.
                            if (y.Length > i)
                                r[i] = y[i];
                            else
                                r[i] = y[0];
                        }
                    }

                }

            }
            else if (n < 0)
            {
                // For negative n, a true bar writes z into itself and into the -n bars before it,
                // overwriting any y values already placed there. Example: n = -1, x = [0, 1], z =
                // [9], y = [0] gives [9, 9].
                for (int i = 0; i < c; i++)
                {
                    if ((x[i] != 0) && (!float.IsNaN(x[i])))
                    {
                        if (zLength > 1)
                        {
                            for (int j = 0; j < (1 - n); j++)
                            {
                                if ((i - j) < 0)
                                    break;
                                r[i - j] = z[i - j];
                            }

                        }
                        else
                        {
                            for (int j = 0; j < (1 - n); j++)
                            {
                                if ((i - j) < 0)
                                    break;
                                r[i - j] = z[0];
                            }
                        }
                    }
                    else
                    {
                        if (float.IsNaN(r[i]))
                        {
                            if (yLength > 1)
                                r[i] = y[i];
                            else
                                r[i] = y[0];
                        }
                    }

                }

            }
            return r;
        }
        /// <summary>
        /// 求序列X 的N 日扩展移动平均 的推进参数为M
        /// </summary>
        /// <param name="x">需要进行计算的数列</param>
        /// <param name="n">权重参数</param>
        /// <param name="m">平滑参数</param>
        /// <returns></returns>
        public static float[] SMA(float[] x, int n, float m)
        {
            // Only 0 < m < n gives DMA a smoothing weight of m/n; any other pair, m equal to n
            // included, returns the input unchanged. Example: SMA(x, 3, 1) on [3, 6] gives 3, then
            // 2/3 × 3 + 1/3 × 6 = 4.
            if ((n > 0) && (m > 0) && (m < n))
            {
                float weight = m / n;
                return DMA(x, weight);
            }
            return x;
        }

        /// <summary>
        /// n=0时从第1个有效引数至当前数据的总和（当n等于0时，SUM函数会得到从第一个有效数据开始到当前数据的总和（但如果引数为金额等数据，建议统计期数小于250，因058以上系统采取字节计算，计算250*250以上单位会导致计算溢出）），n大于0是n周期内的总和
        /// </summary>
        /// <param name="x"></param>
        /// <param name="n"></param>
        /// <returns></returns>
        public static float[] SUM(float[] x, int n)
        {
            int length = x.Length;
            float[] result = new float[length];
            for (int i = 0; i < length; i++)
                result[i] = float.NaN;
            // A negative n matches neither branch, so every bar stays NaN.
            if (n > 0)
            {
                for (int i = 0; i < length; i++)
                {
                    // A bar is summed only when a full window of n bars exists and its own value
                    // is not NaN, and NaN bars inside the window are left out of the sum. Example:
                    // x = [1, 2, 3], n = 2 gives [NaN, 3, 5].
                    if (((i - n + 1) < 0) || (float.IsNaN(x[i])))
                        continue;
                    float sum = 0;
                    for (int j = 0; j < n; j++)
                    {
                        if (!float.IsNaN(x[i - j]))
                            sum = sum + x[i - j];
                    }
                    result[i] = sum;
                }
            }
            else if (n == 0)
            {
                // The running total restarts at 0 after any NaN bar, because the bar before the
                // next valid one holds NaN. Example: [1, NaN, 2] gives [1, NaN, 2].
                for (int i = 0; i < length; i++)
                {
                    if (float.IsNaN(x[i]))
                        continue;
                    float sum;
                    if ((i - 1) >= 0)
                    {
                        sum = result[i - 1];
                        if (float.IsNaN(result[i - 1]))
                            sum = 0;
                    }
                    else
                        sum = 0;
                    result[i] = sum + x[i];
                }
            }
            return result;
        }
        /// <summary>
        /// 自第一个有效数据起，依次求满足条件所经历的周期数。
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public static float[] SUMBARS(float[] x, float[] y)
        {
            // For each bar, values are added walking back from that bar until the total reaches
            // the bar's threshold from y, and the result is how many bars that took, the bar
            // itself included. A NaN met on the way, or reaching the start first, leaves the bar
            // NaN.
            int length = x.Length;
            float[] result = new float[length];
            for (int i = 0; i < length; i++)
                result[i] = float.NaN;
            for (int i = 0; i < length; i++)
            {
                if (float.IsNaN(x[i]))
                    continue;
                float z;
                if (y.Length == 1)
                    z = y[0];
                else
                    z = y[i];
                float sum = 0;
                int count = 0;
                for (int j = i; j >= 0; j--)
                {
                    if (float.IsNaN(x[j]))
                        break;
                    sum = sum + x[j];
                    if (sum >= z)
                    {
                        count = i - j + 1;
                        break;
                    }
                }
                if (count > 0)
                    result[i] = count;
            }

            // The last NaN found from the end then spreads NaN to every bar before it, so only the
            // trailing run of answered bars is kept. Example: x = [1, 2, 3], y = [3] gives [NaN,
            // 2, 1]; here the pass changes nothing, since bar 0 is already the NaN.
            for (int i = (length - 1); i >= 0; i--)
            {
                if (float.IsNaN(result[i]))
                {
                    for (int j = i; j >= 0; j--)
                        result[j] = float.NaN;
                    break;
                }
            }
            return result;
        }
        /// <summary>
        /// 这是指数平滑，就是平均了，动态平均，取前面的相邻三个就是 MA(X,3),或前面一个，后面的两个，用来往后推，所以这种平均是一种平滑，但是会稍稍滞后
        /// </summary>
        /// <param name="x"></param>
        /// <param name="n"></param>
        /// <param name="m"></param>
        /// <returns></returns>
        public static float[] TMA(float[] x, float n, float m)
        {
            // A first-order recursion seeded with the first input: each bar is n times the
            // previous output plus m times the current input. Example: n = 0.5, m = 0.5, x = [2,
            // 4] gives [2, 3]. A one-element series comes back as NaN, and a NaN input carries
            // forward into every later bar.
            int t = x.Length;
            float[] result = new float[t];
            for (int i = 0; i < t; i++)
            {
                result[i] = float.NaN;
            }
            if (t == 1)
                return result;
            result[0] = x[0];
            for (int i = 1; i < t; i++)
            {
                result[i] = n * result[i - 1] + m * x[i];
            }
            return result;
        }
        /// <summary>
        /// 最高值 - 最低值,最高值 - 昨收的绝对值,昨收 - 最低值的绝对值最大值
        /// </summary>
        /// <returns></returns>
        public static float[] TR()
        {
            float[] H = HIGH();
            float[] L = LOW();
            float[] C = CLOSE();
            int length = (H == null) ? 0 : H.Length;
            if ((H == null) || (L == null) || (C == null) || (length == 0))
                return null;
            float[] r = new float[length];
            for (int i = 0; i < length; i++)
                r[i] = H[i] - L[i];
            // REF with one offset shifts the array in place, so the C array returned by CLOSE now
            // holds the previous bar's close, with NaN for the first bar.
            float[] REFC = REF(C, new float[] { 1 });
            float[] AH = new float[length];
            float[] AL = new float[length];
            // AH and AL keep their signs instead of taking absolute values. When the previous
            // close lies above the high, AL already exceeds high minus low, and when it lies below
            // the low, AH does, so the maximum comes out the same as with absolute values as long
            // as the high is not below the low.
            for (int i = 0; i < length; i++)
            {
                AH[i] = float.NaN;
                AL[i] = float.NaN;
                if (!float.IsNaN(REFC[i]))
                {
                    AH[i] = H[i] - REFC[i];
                    AL[i] = REFC[i] - L[i];
                }
            }
            // Math.Max yields NaN when either side is NaN, so the first bar, which has no previous
            // close, comes out NaN. Example: high 10, low 8 and previous close 12 give max(2, -2,
            // 4) = 4.
            return MAX(r, MAX(AH, AL));
        }
        /// <summary>
        ///加权移动平均 S=n*C2+(n-1)*C1+(n-1)*C0/(n*(n+1)/2 
        /// </summary>
        /// <param name="x"></param>
        /// <param name="n"></param>
        /// <returns></returns>
        public static float[] WMA(float[] x, int n)
        {
            if (n < 1)
                return x;
            float[] result = new float[x.Length];

            // total is the sum of the weights 1 + 2 + ... + n, that is n(n+1)/2.
            float total = 0;
            for (int i = 0; i < n; i++)
            {
                total += (i + 1);
            }
            for (int i = 0; i < x.Length; i++)
            {
                //这么处理会导致返回值和大智慧返回 WMA参数不同
                if (i < n - 1)
                {
                    result[i] = 0;
                }
                else
                {
                    float sum = 0;

                    // Weights run from 1 on the oldest bar of the window to n on the current one.
                    // Example: n = 3, x = [1, 2, 3] gives 0, 0 and (1×1 + 2×2 + 3×3)/6 ≈ 2.333.
                    int j = 1;
                    for (int k = i - n + 1; k <= i; k++)
                    {
                        sum += x[k] * j;
                        j++;
                    }

                    result[i] = sum / total;
                }
            }
            return result;
        }

       /// <summary>
       /// 线型回归斜率
       /// </summary>
       /// <param name="x">需要进行线性回归的数据序列</param>
       /// <param name="n">进行线性回归的数据长度</param>
       /// <returns></returns>
        public static float[] SLOPE(float[] x, int n)
        {
            // Fits a least-squares line of value against position, with positions numbered j + 1
            // across the whole series, so the slope is a change per bar.
            List<float> r = new List<float>();
            if (n == 0)
                n = x.Length;
            float[] average = MA(x, n);
            for (int i = 0; i < x.Length; i++)
            {
                float s = 0;
                float s1 = 0;
                float s2 = 0;
                float sx = 0;
                // Before n bars exist, the regression runs over every bar from the first one up to
                // i, with their own mean, since MA has none yet.
                if (i < n)
                {
                    for (int j = 0; j <= i; j++)
                    {
                        sx += x[j];
                        s += (j + 1) * x[j];
                        s1 += (j + 1);
                        s2 += (float)Math.Pow((j + 1), 2);
                    }
                    // These lines turn the raw sums into centred ones. Example: x = [1, 3, 5], n =
                    // 3 at bar 2 has sum of t·x = 22, sum of t = 6 and mean x = 3, so s = 22 - 18
                    // = 4; sum of t² = 14, so s2 = 14 - 3 × 4 = 2; the slope is 2.
                    s = s - s1 * sx / (i + 1);
                    s2 = s2 - (i + 1) * (float)Math.Pow((s1 / (i + 1)), 2);
                    float value = s / s2;
                    // A single point gives s2 of 0, and the slope is then set to 0 instead of NaN.
                    if (s2 == 0) value = 0;
                    r.Add(value);
                }
                else
                {
                    // From bar n on, the window is the last n bars, with MA's mean for x;
                    // positions stay absolute, so the line is measured from position 0 of the
                    // whole series.
                    for (int j = i - n + 1; j <= i; j++)
                    {
                        s += (j + 1) * x[j];
                        s1 += (j + 1);
                        s2 += (float)Math.Pow((j + 1), 2);
                    }
                    s = s - s1 * average[i];
                    s2 = s2 - n * (float)Math.Pow((s1 / n), 2);
                    float value = 0;
                    if (s2 == 0)
                        value = 0;
                    else
                        value = s / s2;
                    r.Add(value);
                }

            }
            return r.ToArray();
        }


        /// <summary>
        /// 线型回归预测
        /// </summary>
        /// <param name="x"></param>
        /// <param name="n"></param>
        /// <returns></returns>
        public static float[] FORCAST(float[] x, int n)
        {
            float[] r = new float[x.Length];
            if (n == 0)
                n = x.Length;
            // Slope and intercept come from separate calls that each recompute MA, and INTERCEPT
            // calls SLOPE again.
            float[] a = SLOPE(x, n);
            float[] b = INTERCEPT(x, n);
            for (int i = 0; i < x.Length; i++)
            {
                // Bar i sits at position i + 1 in SLOPE and INTERCEPT, so i + 2 evaluates the
                // fitted line one bar past the current one. Example: x = [1, 3, 5], n = 3 at bar 2
                // gives -1 + 4 × 2 = 7.
                r[i] = b[i] + (i + 2) * a[i];
            }
            return r;

        }
        /// <summary>
        /// 线型回归截距
        /// </summary>
        /// <param name="x"></param>
        /// <param name="n"></param>
        /// <returns></returns>
        public static float[] INTERCEPT(float[] x, int n)
        {
            List<float> r = new List<float>();
            if (n == 0)
                n = x.Length;
            float[] average = MA(x, n);
            float[] SLOPEX = SLOPE(x, n);
            for (int i = 0; i < x.Length; i++)
            {


                float sum = 0;
                float sx = 0;
                if (i < n)
                {
                    for (int j = 0; j <= i; j++)
                    {
                        sum += j + 1;
                        sx += x[j];
                    }
                    // Intercept = mean of x minus mean position times slope, with positions
                    // counted as j+1 to match SLOPE; the mean is taken here, since MA has none yet.
                    float N = sum / (i + 1);

                    // Example: x = [1, 3, 5], n = 3 at bar 2 has mean position 2, mean value 3 and
                    // slope 2, so the intercept is 3 - 2 × 2 = -1, and the line -1 + 2t passes
                    // through 1, 3 and 5.
                    float value = sx / (i + 1) - N * SLOPEX[i];
                    r.Add(value);
                }
                else
                {
                    for (int j = i - n + 1; j <= i; j++)
                    {
                        sum += j + 1;
                    }
                    float N = sum / n;
                    float value = average[i] - N * SLOPEX[i];
                    r.Add(value);
                }

            }
            return r.ToArray();
        }

        #endregion

        #region 统计函数

        /// <summary>
        /// 保留N周期内全部符合逻辑
        /// </summary>
        /// <param name="x"></param>
        /// <param name="n"></param>
        /// <returns></returns>
        public static float[] ALL(float[] x, int n)
        {
            float[] r = new float[x.Length];
            // Each bar looks back over itself and the n-1 bars before it, skipping NaN bars
            // instead of counting them as false. The scan stops at the first zero with result 0;
            // reaching before the first bar gives NaN instead, and so does a window of only NaN
            // values. Example: n = 2, x = [1, 1, 0] gives [NaN, 1, 0].
            for (int i = x.Length - 1; i >= 0; i--)
            {
                float temp = 1;
                bool b = true;
                // With n of 0 or less the loop body never runs, and every bar is NaN.
                for (int j = i; j > i - n; j--)
                {
                    if (j < 0)
                    {
                        b = true;
                        break;
                    }
                    if (!float.IsNaN(x[j]))
                    {
                        b = false;
                        if (x[j] == 0)
                        {
                            temp = 0;
                            break;
                        }

                    }

                }
                if (b)
                {
                    r[i] = float.NaN;
                }
                else
                    r[i] = temp;
            }

            return r;
        }
        /// <summary>
        /// 存在，逻辑序列x在以当前为结束的n个数据之中至少有一个满足条件，则返回1，否则返回0
        /// </summary>
        /// <param name="x"></param>
        /// <param name="n"></param>
        /// <returns></returns>
        public static float[] ANY(float[] x, int n)
        {
            float[] r = new float[x.Length];
            // Mirror of ALL: the first nonzero, non-NaN bar found gives 1 and stops the scan, so
            // an early hit avoids the NaN that running past the first bar would give. Example: n =
            // 2, x = [0, 1, 0] gives [NaN, 1, 1].
            for (int i = x.Length - 1; i >= 0; i--)
            {
                float temp = 0;
                bool b = true;
                for (int j = i; j > i - n; j--)
                {
                    if (j < 0)
                    {
                        b = true;
                        break;
                    }
                    if (!float.IsNaN(x[j]))
                    {
                        b = false;
                        if (x[j] != 0)
                        {
                            temp = 1;
                            break;
                        }

                    }

                }
                if (b)
                {
                    r[i] = float.NaN;
                }
                else
                    r[i] = temp;
            }

            return r;
        }
        /// <summary>
        /// x,y,z的关系数据序列满足区间条件的数据 x位于yz两个数的中间
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        /// <returns></returns>
        public static float[] BETWEEN(float[] x, float[] y, float[] z)
        {
            // The output is as long as the longest input. One-element inputs are used as scalars,
            // and any other input shorter than the longest throws.
            int length = Math.Max(x.Length, Math.Max(y.Length, z.Length));
            float[] result = new float[length];
            for (int i = 0; i < length; i++)
                result[i] = float.NaN;
            for (int i = 0; i < length; i++)
            {
                //取得当前位置数值，当前只取一位，首位
                float x1;
                if (x.Length == 1)
                    x1 = x[0];
                else
                    x1 = x[i];
                float y1;
                if (y.Length == 1)
                    y1 = y[0];
                else
                    y1 = y[i];
                float z1;
                if (z.Length == 1)
                    z1 = z[0];
                else
                    z1 = z[i];
                // The bounds may come in either order and are inclusive, so x = 5 with bounds 7
                // and 3 gives 1, as does x = 3. A NaN in any operand fails every comparison and
                // gives 0, not NaN.
                if (((x1 >= y1) && (x1 <= z1)) || ((x1 >= z1) && (x1 <= y1)))
                {
                    result[i] = 1;
                }
                else
                {
                    result[i] = 0;
                }
            }
            return result;
        }

        /// <summary>
        /// 交叉统计
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public static float[] CROSS(float[] x, float[] y)
        {
            int length = (x.Length > y.Length) ? x.Length : y.Length;
            float[] result = new float[length];
            for (int i = 0; i < length; i++)
                result[i] = float.NaN;

            // Bar 0 has no previous bar and stays NaN.
            for (int i = 1; i < length; i++)
            {
                //判断是否都是一位数据
                float i_last;
                float i_now;
                if (x.Length == 1)
                {
                    i_last = i_now = x[0];
                }
                else
                {
                    i_last = x[i - 1];
                    i_now = x[i];
                }
                float j_last;
                float j_now;
                if (y.Length == 1)
                {
                    j_last = j_now = y[0];
                }
                else
                {
                    j_last = y[i - 1];
                    j_now = y[i];
                }
                // Both comparisons are strict, so touching y without going past it does not count.
                // Example: x = [1, 3], y = [2] gives [NaN, 1]; two scalar inputs can never cross,
                // since their last and current values are equal.
                if ((i_last < j_last) && (i_now > j_now))            //满足前一个比昨日小，并且现在的比现在的大
                {
                    result[i] = 1;
                }
                else
                {
                    result[i] = 0;
                }

            }
            return result;

        }
        /// <summary>
        /// 不多解释，非0则真 取得是Y，否则取Z
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        /// <returns></returns>
        public static float[] IF(float[] x, float[] y, float[] z)
        {
            // Scalar inputs are broadcast as in BETWEEN. A NaN condition leaves NaN, while a NaN
            // in the chosen branch is copied through.
            int length = Math.Max(x.Length, Math.Max(y.Length, z.Length));

            float[] result = new float[length];
            for (int i = 0; i < length; i++)
                result[i] = float.NaN;
            for (int i = 0; i < length; i++)
            {
                //取得当前位置数值
                float x1;
                if (x.Length == 1)
                    x1 = x[0];
                else
                    x1 = x[i];
                float y1;
                if (y.Length == 1)
                    y1 = y[0];
                else
                    y1 = y[i];
                float z1;
                if (z.Length == 1)
                    z1 = z[0];
                else
                    z1 = z[i];

                //比较，当前是Y，不是Z
                if (float.IsNaN(x1))
                {
                    continue;
                }
                else
                {
                    if (x1 != 0)
                    {
                        result[i] = y1;
                    }
                    else
                    {
                        result[i] = z1;
                    }
                }

            }
            return result;
        }

        /// <summary>
        /// 判断下跌
        /// </summary>
        /// <returns></returns>
        public static float[] ISDOWN()
        {
            // CLOSE and OPEN are fetched by separate provider calls and indexed together, so OPEN
            // must have at least as many bars as CLOSE; the NaN prefill is then overwritten on
            // every bar.
            float[] C = CLOSE();
            float[] O = OPEN();
            int length = C.Length;
            float[] result = new float[length];
            for (int i = 0; i < length; i++)
                result[i] = float.NaN;
            //下跌，开盘 - 收盘  如果收盘 小、就为一真
            for (int i = 0; i < length; i++)
            {
                if (O[i] > C[i])
                {
                    result[i] = 1;
                }
                else
                {
                    result[i] = 0;
                }
            }
            return result;
        }
        /// <summary>
        /// 判断当前收盘和开盘是否相等
        /// </summary>
        /// <returns></returns>
        public static float[] ISEQUAL()
        {
            float[] C = CLOSE();
            float[] O = OPEN();

            int length = C.Length;
            float[] result = new float[length];
            for (int i = 0; i < length; i++)
                result[i] = float.NaN;
            for (int i = 0; i < length; i++)
            {
                // Exact float equality, so the two prices must match to the last bit.
                if (O[i] == C[i])
                {
                    result[i] = 1;
                }
                else
                {
                    result[i] = 0;
                }
            }
            return result;
        }
        /// <summary>
        /// 返回最后k线位置，所以判断结果只有一个1表示TRUE
        /// </summary>
        /// <returns></returns>
        public static float[] ISLASTBAR()
        {
            // Sized by DATACOUNT; the slots default to 0, so only the final bar is 1. With no
            // bars, the write at index -1 throws.
            int n = (int)DATACOUNT();
            float[] result = new float[n];
            //最后一位
            result[result.Length - 1] = 1;
            return result;
        }
        /// <summary>
        /// 判断上升/ 判断当前是否K线上升意义主要是用来判断画线色
        /// </summary>
        /// <returns></returns>
        public static float[] ISUP()
        {
            float[] C = CLOSE();
            float[] O = OPEN();

            int length = C.Length;
            float[] result = new float[length];
            for (int i = 0; i < length; i++)
                result[i] = float.NaN;
            for (int i = 0; i < length; i++)
            {
                // Strictly higher close; a bar whose open equals its close is 0 here and in
                // ISDOWN, and 1 only in ISEQUAL.
                if (O[i] < C[i])
                {
                    result[i] = 1;
                }
                else
                {
                    result[i] = 0;
                }
            }
            return result;
        }
        /// <summary>
        /// 持续n周期满足m条件的数据 n=持续时间 m=条件
        /// </summary>
        /// <param name="x"></param>
        /// <param name="n"></param>
        /// <param name="m"></param>
        /// <returns></returns>
        public static float[] LAST(float[] x, int n, int m)
        {
            int length = x.Length;
            float[] result = new float[length];
            for (int i = 0; i < length; i++)
                result[i] = float.NaN;
            // With n beyond the series no bar can qualify, and all bars stay NaN.
            if (n > length)
                return result;

            //找出第一个数据
            int begin = 0;
            for (int i = 0; i < length; i++)
            {
                if (!float.IsNaN(x[i]))
                {
                    begin = i;
                    break;
                }
            }
            // Each bar from the first valid one checks bars i-n through i-m. Any value at or below
            // 0 gives 0, a range that starts before the first valid bar also gives 0, and
            // otherwise the bar gets 1. Example: x = [1, 1, 1, 0], n = 2, m = 0 gives [0, 0, 1,
            // 0]. When m exceeds n the range is empty and the bar gets 1.
            for (int i = begin; i < length; i++)
            {
                int flag = 0;
                result[i] = 0;
                for (int j = i - n; j <= (i - m); j++)
                {
                    if (j < begin)
                    {
                        flag = -1;
                        break;
                    }
                    if (x[j] <= 0)
                    {
                        flag = 1;
                        break;
                    }
                }
                if (flag == 1)
                    result[i] = 0;
                else if (flag == 0)
                    result[i] = 1;
            }

            return result;
        }

        /// <summary>
        /// 持续n个周期X 小于 Y，然后X大于第二个Y这种情况
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="n"></param>
        /// <returns></returns>
        public static float[] LONGCROSS(float[] x, float[] y, int n)
        {
            int length = x.Length;
            float[] result = new float[length];
            for (int i = 0; i < length; i++)
                result[i] = float.NaN;

            //找出第一个数据
            int begin = 0;
            // The first bar where both x and y are non-NaN starts the test; a one-element y is
            // used as a scalar throughout.
            for (int i = 0; i < length; i++)
            {
                //必须xy判断结果一致
                if ((!float.IsNaN(x[i])) && (!float.IsNaN(y[y.Length == 1 ? 0 : i])))
                {
                    begin = i;
                    break;
                }

            }
            for (int i = begin; i < length; i++)
            {
                // A bar needs n earlier bars from begin, or else it is 0. Within those bars, any x
                // above y gives 0; if there is none, the bar is 1 when x now exceeds y. Example: n
                // = 2, x = [1, 1, 3], y = [2] gives [0, 0, 1]. With n of 0 the inner loop never
                // runs, and bars from begin on stay NaN.
                if (i - n >= begin)
                {
                    //这时候开始判断前面条件不成立
                    for (int j = i - n; j < i; j++)
                    {
                        if (x[j] > y[y.Length == 1 ? 0 : j])
                        {
                            result[i] = 0;
                            break;
                        }
                        if (x[i] > y[y.Length == 1 ? 0 : i])
                            result[i] = 1;
                        else
                            result[i] = 0;
                    }
                }
                else
                    result[i] = 0;


            }
            return result;

        }
        /// <summary>
        /// 判断区间范围
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        /// <returns></returns>
        public static float[] RANGE(float[] x, float[] y, float[] z)
        {
            int length = x.Length;
            float[] result = new float[length];
            // The bounds are strict and ordered, y below and z above, and there is no scalar
            // broadcast: bars past the end of y or z give 0.
            for (int i = 0; i < length; i++)
            {
                //未超过下标，都用array[i]
                if ((i < x.Length) && (i < y.Length) && (i < z.Length))
                {
                    if ((x[i] > y[i]) && (x[i] < z[i]))
                    {
                        result[i] = 1;
                    }
                    else
                    {
                        result[i] = 0;
                    }
                }
                else
                {
                    result[i] = 0;
                }
            }
            // Setting the parameters to null only drops these local references; the caller's
            // arrays are untouched.
            x = null;
            y = null;
            z = null;
            return result;
        }
        /// <summary>
        /// 求满足条件的Y最后的值
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public static float[] VALUEWHEN(float[] x, float[] y)
        {
            int length = x.Length;
            float[] result = new float[length];
            for (int i = 0; i < length; i++)
                result[i] = float.NaN;

            //找出第一个数据
            int begin = 0;
            for (int i = 0; i < length; i++)
            {
                //x为逻辑序列
                if (!float.IsNaN(x[i]))
                {
                    begin = i;
                    break;
                }
            }
            // A bar whose x is above 0 takes y, and any other bar, NaN included, repeats the
            // previous output, which stays NaN until the first true bar. Bars before the first
            // non-NaN x are NaN. Example: x = [0, 1, 0], y = [5, 6, 7] gives [NaN, 6, 6].
            for (int i = begin; i < length; i++)
            {
                float y1;
                if ((y.Length) == 1)
                {
                    y1 = y[0];
                }
                else
                {
                    y1 = y[i];
                }
                if (x[i] > 0)
                {
                    result[i] = y1;
                }
                else
                {
                    if ((i - 1) >= 0)
                    {
                        result[i] = result[i - 1];
                    }
                }
            }
            return result;
        }
        #endregion

        #region 数理统计
        /// <summary>
        /// 返回X的N周期的平均绝对偏差
        /// </summary>
        /// <param name="x"></param>
        /// <param name="n"></param>
        /// <returns></returns>
        public static float[] AVEDEV(float[] x, int n)
        {
            float XOO = x[0];

            if (n == 0)
                n = x.Length;
            float[] result = new float[x.Length];
            float[] average = MA(x, n);
            // Windows run from the last bar back to bar n-1, and earlier bars keep 0, not NaN.
            // Each output averages the absolute distances of the window's values from MA's mean
            // for the same bar. Example: x = [1, 3], n = 2 gives [0, 1].
            for (int i = x.Length; i >= n; i--)
            {
                result[i - 1] = 0;
                float sum = 0;
                for (int j = 1; j <= n; j++)
                {
                    sum += Math.Abs(x[i - j] - average[i - 1]);
                }
                result[i - 1] = sum / n;
            }
            return result;
        }
        /// <summary>
        /// 返回当前N周期的X的方差和
        /// </summary>
        /// <param name="x"></param>
        /// <param name="n"></param>
        /// <returns></returns>
        public static float[] DEVSQ(float[] x, int n)
        {

            if (n == 0)
                n = x.Length;
            // The n-of-1 test comes before the empty test, so an empty series gives an empty array
            // with n of 1 and null otherwise.
            if (n == 1)
                return new float[x.Length];
            if (x.Length==0)
                return null;
            float[] result = new float[x.Length];
            float[] average = MA(x, n);
            // Sum of squared deviations from the window mean, not divided by anything; bars before
            // n-1 stay 0. Example: x = [1, 3], n = 2 gives [0, 2].
            for (int i = x.Length; i >= n; i--)
            {
                result[i - 1] = 0;
                float sum = 0;
                for (int j = 1; j <= n; j++)
                {
                    sum += (float)Math.Pow(x[i - j] - average[i - 1], 2);
                }
                result[i - 1] = sum;
            }
            return result;
        }

        /// <summary>
        /// 标准方差，针对当前数组求
        /// </summary>
        /// <param name="x"></param>
        /// <param name="n"></param>
        /// <returns></returns>
        public static float[] STD(float[] x, int n)
        {
            // Takes the square root in place on VAR's new array; it needs a non-empty series,
            // since VAR returns null for an empty one. Example: x = [1, 3], n = 2 gives [0, about
            // 1.414].
            float[] result = VAR(x, n);
            for (int i = 0; i < result.Length; i++)
                result[i] = (float)Math.Sqrt(result[i]);
            return result;
        }

        /// <summary>
        /// 本质同上
        /// </summary>
        /// <param name="x"></param>
        /// <param name="n"></param>
        /// <returns></returns>
        public static float[] STDP(float[] x, int n)
        {
            // Same as STD but on VARP: x = [1, 3], n = 2 gives [0, 1].
            float[] result = VARP(x, n);
            for (int i = 0; i < result.Length; i++)
                result[i] = (float)Math.Sqrt(result[i]);
            return result;
        }
        /// <summary>
        /// Sample variance: squared deviations from MA's window mean, divided by n - 1. Example: x
        /// = [1, 3], n = 2 gives [0, 2], and bars before n-1 stay 0.
        /// </summary>
        public static float[] VAR(float[] x, int n)
        {

            if (n == 0)
                n = x.Length;
            // n of 1 gives a zero variance, in a new array.
            if (n == 1)
                return new float[x.Length];
            if (x.Length==0)
                return null;
            float[] result = new float[x.Length];
            float[] average = MA(x, n);
            for (int i = x.Length; i >= n; i--)
            {
                result[i - 1] = 0;
                float sum = 0;
                for (int j = 1; j <= n; j++)
                {
                    sum += (float)Math.Pow(x[i - j] - average[i - 1], 2);
                }
                sum = sum / (n - 1);
                result[i - 1] = sum;
            }
            return result;
        }
        /// <summary>
        /// Population variance, dividing by n instead of n - 1, so the same input gives [0, 1].
        /// </summary>
        public static float[] VARP(float[] x, int n)
        {
            if (n == 0)
                n = x.Length;
            if (n == 1)
                return new float[x.Length];
            if (x.Length==0)
                return null;
            float[] result = new float[x.Length];
            float[] average = MA(x, n);
            for (int i = x.Length; i >= n; i--)
            {
                result[i - 1] = 0;
                float sum = 0;

                for (int j = 1; j <= n; j++)
                {
                    sum += (float)Math.Pow(x[i - j] - average[i - 1], 2);
                }
                sum = sum / (n);
                result[i - 1] = sum;
            }
            return result;
        }
        /// <summary>
        /// 求X和Y的N周期的协方差
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="n">如果n为0表示从有效数据起</param>
        /// <returns></returns>
        public static float[] COVAR(float[] x, float[] y, int n)
        {

            int length = x.Length;
            float[] result = new float[length];
            for (int i = 0; i < length; i++)
                result[i] = float.NaN;

            // A one-element input cannot form a window, so the whole result stays NaN.
            if ((x.Length == 1) || (y.Length == 1))
            { return result; }

            // begin is the first bar where both series are valid, and it stays 0 if there is none.
            // y is indexed by x's bars, so it must be at least as long as x.
            int begin = 0;
            //找出有效数据，xy序列都不是NAN
            for (int i = 0; i < length; i++)
            {
                if ((!float.IsNaN(x[i])) && (!float.IsNaN(y[i])))
                {
                    begin = i;
                    break;
                }
            }

            float[] totalx = new float[length];
            float[] totaly = new float[length];
            for (int i = 0; i < length; i++)
            {
                totalx[i] = 0;
                totaly[i] = 0;
            }

            // An n of 0 grows the window from begin: totalx and totaly hold running sums, and each
            // bar's deviations are taken again from that bar's mean over every bar since begin.
            // The output at begin itself stays NaN.
            if (n == 0)
            {
                totalx[begin] = x[begin];
                totaly[begin] = y[begin];
                for (int i = (begin + 1); i < length; i++)
                {
                    int currentn = i - begin + 1;
                    totalx[i] = totalx[i - 1] + x[i];
                    totaly[i] = totaly[i - 1] + y[i];
                    int tempbegin = begin;
                    float sum = 0;
                    while (tempbegin < (i + 1))
                    {
                        // The products are summed but not divided by the count, so the output is a
                        // sum of co-deviations.
                        sum = sum + (x[tempbegin] - totalx[i] / currentn) * (y[tempbegin] - totaly[i] / currentn);
                        tempbegin++;
                    }
                    result[i] = sum;
                }
            }
            else if (n > 0)
            {
                // For n above 0, each window's sums are rebuilt from its n bars, starting at the
                // first bar with n valid bars behind it. Example: x = [1, 3], y = [2, 6], n = 2
                // gives [NaN, 4], from (-1)(-2) + (1)(2).
                for (int i = begin + n - 1; i < length; i++)
                {
                    for (int j = (i - n + 1); j <= i; j++)
                    {
                        totalx[i] = totalx[i] + x[j];
                        totaly[i] = totaly[i] + y[j];
                    }
                    float sum = 0;
                    for (int j = (i - n + 1); j <= i; j++)
                    {
                        sum = sum + (x[j] - totalx[i] / n) * (y[j] - totaly[i] / n);
                    }
                    result[i] = sum;
                }
            }

            return result;
        }

        /// <summary>
        /// 求X和Y的N周期的相关系数 相关性 就是判断X和Y的数值大小是否相同。
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="n"></param>
        /// <returns></returns>
        public static float[] RELATE(float[] x, float[] y, int n)
        {
            int length = x.Length;
            float[] result = new float[length];
            for (int i = 0; i < length; i++)
                result[i] = float.NaN;

            if ((x.Length == 1) || (y.Length == 1))
            { return result; }

            int begin = 0;
            //找出有效数据，xy序列都不是NAN
            for (int i = 0; i < length; i++)
            {
                if ((!float.IsNaN(x[i])) && (!float.IsNaN(y[i])))
                {
                    begin = i;
                    break;
                }
            }

            float[] totalx = new float[length];
            float[] totaly = new float[length];
            for (int i = 0; i < length; i++)
            {
                totalx[i] = 0;
                totaly[i] = 0;
            }

            if (n == 0)
            {
                totalx[begin] = x[begin];
                totaly[begin] = y[begin];
                for (int i = (begin + 1); i < length; i++)
                {
                    int currentn = i - begin + 1;
                    totalx[i] = totalx[i - 1] + x[i];
                    totaly[i] = totaly[i - 1] + y[i];
                    int tempbegin = begin;
                    float sum = 0;
                    float sumx = 0;
                    float sumy = 0;
                    while (tempbegin < (i + 1))
                    {
                        sum = sum + (x[tempbegin] - totalx[i] / currentn) * (y[tempbegin] - totaly[i] / currentn);
                        sumx = sumx + (x[tempbegin] - totalx[i] / currentn) * (x[tempbegin] - totalx[i] / currentn);
                        sumy = sumy + (y[tempbegin] - totaly[i] / currentn) * (y[tempbegin] - totaly[i] / currentn);
                        tempbegin++;
                    }
                    // Correlation is the co-deviation sum divided by the square root of the
                    // product of the two squared-deviation sums; a window where either series is
                    // constant gives 0/0, which is NaN.
                    result[i] = (float)(sum / (Math.Sqrt(sumx * sumy)));
                }
            }
            else if (n > 0)
            {
                for (int i = begin + n - 1; i < length; i++)
                {
                    for (int j = (i - n + 1); j <= i; j++)
                    {
                        totalx[i] = totalx[i] + x[j];
                        totaly[i] = totaly[i] + y[j];
                    }
                    float sum = 0;
                    float sumx = 0;
                    float sumy = 0;
                    for (int j = (i - n + 1); j <= i; j++)
                    {
                        sum = sum + (x[j] - totalx[i] / n) * (y[j] - totaly[i] / n);
                        sumx = sumx + (x[j] - totalx[i] / n) * (x[j] - totalx[i] / n);
                        sumy = sumy + (y[j] - totaly[i] / n) * (y[j] - totaly[i] / n);
                    }
                    // Example: x = [1, 3], y = [2, 6], n = 2 gives 4 / sqrt(2 × 8) = 1 at bar 1.
                    result[i] = (float)(sum / (Math.Sqrt(sumx * sumy)));

                }
            }
            return result;
        }
        #endregion

        #region 时间序列函数

        /// <summary>
        /// 返回K线总数，没有数据时返回0
        /// </summary>
        /// <returns></returns>
        public static float DATACOUNT()
        {
            // Each count costs a full HIGH request, and BARPOS, BARSTATUS, ISLASTBAR,
            // CURRBARSCOUNT and SYSPARAM(3) all go through here.
            float[] data = HIGH();
            return data == null ? 0 : data.Length;

        }


        /// <summary>
        /// 返回此时的股本数据  用于计算当时的市值
        /// </summary>
        /// <returns></returns>
        public static float CAPITAL()
        {

            // Takes the latest finance item with id 59 for the current security and divides its
            // value by 100; the result is 0 when there is no such item.
            TransferDataItem latest = Globals.dataProvider.GetLatestQuoteFinanceData(s, 59);

            if (latest == null)
                return 0;
            return latest.value / 100;
        }


        /// <summary>
        /// 返回当前K线的下标
        /// </summary>
        /// <returns></returns>
        public static float[] BARPOS()
        {
            // Bar indices from 0, so three bars give [0, 1, 2].
            int n = (int)DATACOUNT();

            float[] result = new float[n];
            for (int i = 0; i < n; i++)
            {
                result[i] = i;
            }
            return result;
        }
        /// <summary>
        /// 返回BAR的索引位置
        /// </summary>
        /// <returns></returns>
        public static float[] BARSTATUS()
        {
            int n = (int)DATACOUNT();
            float[] result = new float[n];
            // Bar 0 gets 1, the last bar 2 and the rest 0. With one bar the 2 overwrites the 1,
            // and with none the write to index 0 throws.
            result[0] = 1;
            result[n - 1] = 2;
            return result;
        }
        /// <summary>
        /// 当前日期
        /// </summary>
        public static float CURRENTDATE()
        {
            // Reads the local clock. For years from 2000 to 2099 the coded year is the year minus
            // 2000 plus 100, so the result is (year - 1900) × 10000 + month × 100 + day, the form
            // DATE and DATEDIFF use. Such values stay below 2^24, so a float holds them exactly.
            DateTime p = DateTime.Now;
            int year = 0;
            if (p.Year >= 2000)
            {
                if (p.Year - 2000 >= 100)
                {
                    year = p.Year - 2000;
                }
                else
                {
                    year = p.Year - 2000 + 100;
                }
            }
            else
            {
                year = p.Year / 100;   //1994年返回19
            }
            return year * 10000 + p.Month * 100 + p.Day;
        }
        /// <summary>
        /// 当前时间
        /// </summary>
        /// <returns></returns>
        public static float CURRENTTIME()
        {
            // Local clock as HHMMSS, so 9:30:05 gives 93005, whereas TIME gives only HHMM.
            DateTime p = DateTime.Now;
            return p.Hour * 10000 + p.Minute * 100 + p.Second;
        }

        //解码函数
        public static float[] D1970TODATE(float[] lengths)
        {
            // Turns day counts from the fixed base day back into the coded date form: the year's
            // last two digits, plus 100 from 2000 on, then month and day. The int cast drops any
            // fraction of a day.
            float[] r = new float[lengths.Length];
            DateTime baseTime = new DateTime(1970, 1, 1);
            for (int i = 0; i < lengths.Length; i++)
            {
                int length = (int)lengths[i];
                DateTime p = baseTime.AddDays(length);
                int year = 0;
                year = p.Year - (p.Year / 100) * 100;
                if (p.Year >= 2000)
                {
                    year += 100;
                }
                r[i] = year * 10000 + p.Month * 100 + p.Day;
            }

            return r;
        }
        /// <summary>
        /// 返回本K线的日期
        /// </summary>
        /// <returns></returns>
        public static float[] DATE()
        {
            // Each stamp divided by 10^8 is taken as the year, and the four digits just below it
            // are kept and prefixed with the coded year. From 2000 on, the coded year is the year
            // minus 2000 plus 100; before 2000, only the last two digits are kept.
            long[] f = Globals.dataProvider.GetDateArray(s, type, beginDate, endDate, Signal.useRealData);
            if (f == null)
                return null;
            float[] result = new float[f.Length];
            for (int i = 0; i < f.Length; i++)
            {
                long t = f[i] / 100000000;
                long t1 = f[i] / 10000 - t * 10000;
                if (t >= 2000)
                {
                    t = t - 2000;
                    t = t + 100;
                }
                else
                {
                    t = t - (t / 100) * 100;
                }
                t1 += t * 10000;
                result[i] = t1;
            }
            return result;
        }

        /// <summary>
        /// 转换日期格式，返回间隔
        /// </summary>
        /// <param name="dates1"></param>
        /// <param name="dates2"></param>
        /// <returns></returns>
        public static float[] DATEDIFF(float[] dates1, float[] dates2)
        {
            int length1 = dates1.Length;
            int length2 = dates2.Length;
            int max = (length1 > length2) ? length1 : length2;
            float[] result = new float[max];
            // The shorter series repeats its last value for the remaining bars.
            for (int i = 0; i < max; i++)
            {
                int d1 = (i < length1) ? (int)dates1[i] : (int)dates1[length1 - 1];     //越界范围取最后一个数据
                int d2 = (i < length2) ? (int)dates2[i] : (int)dates2[length2 - 1];

                //转换年月日
                int d1y;
                int d1m;
                int d1d;
                // A code of 1000000 or more is read as a year from 2000, and anything lower as a
                // year from 1900; the remaining digits split into month and day by integer
                // division.
                if (d1 >= 1000000)
                {
                    d1y = (d1 - 1000000) / 10000 + 2000;
                    d1m = ((d1 - 1000000 - ((d1y - 2000) * 10000)) / 100);
                    d1d = d1 - 1000000 - ((d1y - 2000) * 10000) - d1m * 100;
                }
                else
                {
                    d1y = (d1) / 10000 + 1900;
                    d1m = ((d1 - ((d1y - 1900) * 10000)) / 100);
                    d1d = d1 - ((d1y - 1900) * 10000) - d1m * 100;
                }

                int d2y;
                int d2m;
                int d2d;
                if (d2 >= 1000000)
                {
                    d2y = (d2 - 1000000) / 10000 + 2000;
                    d2m = ((d2 - 1000000 - ((d2y - 2000) * 10000)) / 100);
                    d2d = d2 - 1000000 - ((d2y - 2000) * 10000) - d2m * 100;
                }
                else
                {
                    d2y = (d2) / 10000 + 1900;
                    d2m = ((d2 - ((d2y - 1900) * 10000)) / 100);
                    d2d = d2 - ((d2y - 1900) * 10000) - d2m * 100;
                }
                // The result is dates2 minus dates1 in whole days. A code that does not form a
                // real date, such as one with month 13, makes the DateTime constructor throw, and
                // the bar gets 0.
                try
                {
                    DateTime dt1 = new DateTime(d1y, d1m, d1d);
                    DateTime dt2 = new DateTime(d2y, d2m, d2d);
                    TimeSpan t3 = dt2 - dt1;
                    result[i] = t3.Days;
                }
                catch
                {
                    result[i] = 0;
                }
            }
            return result;
        }
        /// <summary>
        /// 编码函数
        /// </summary>
        /// <param name="dates"></param>
        /// <returns></returns>
        public static float[] DATETOD1970(float[] dates)
        {
            float[] result = new float[dates.Length];
            for (int i = 0; i < dates.Length; i++)
            {

                // Decodes each code the same way DATEDIFF does and returns whole days from the
                // fixed base day, the reverse of D1970TODATE; a code that is not a valid date
                // gives 0.
                int d1 = (int)dates[i];

                //转换年月日
                int d1y;
                int d1m;
                int d1d;
                if (d1 >= 1000000)
                {
                    d1y = (d1 - 1000000) / 10000 + 2000;
                    d1m = ((d1 - 1000000 - ((d1y - 2000) * 10000)) / 100);
                    d1d = d1 - 1000000 - ((d1y - 2000) * 10000) - d1m * 100;
                }
                else
                {
                    d1y = (d1) / 10000 + 1900;
                    d1m = ((d1 - ((d1y - 1900) * 10000)) / 100);
                    d1d = d1 - ((d1y - 1900) * 10000) - d1m * 100;
                }
                try
                {
                    DateTime dt1 = new DateTime(d1y, d1m, d1d);
                    DateTime baseTime = new DateTime(1970, 1, 1);
                    TimeSpan t3 = dt1 - baseTime;
                    result[i] = t3.Days;
                }
                catch
                {
                    result[i] = 0;
                }
            }
            return result;
        }
        /// <summary>
        /// 只有分钟线及以上周期的数据才有天
        /// </summary>
        /// <returns></returns>
        public static float[] DAY()
        {
            // Period values 2 through 7 return null here and in MONTH and YEAR, while HOUR,
            // MINUTE, TIME, TIME0 and WEEKDAY have no such check.
            int t = (int)type;
            //暂时不支持 1-7分钟线
            if ((t >= 2) && t <= 7)
                return null;
            long[] f = Globals.dataProvider.GetDateArray(s, type, beginDate, endDate, Signal.useRealData);
            if (f == null)
                return null;
            float[] result = new float[f.Length];
            for (int i = 0; i < f.Length; i++)
            {
                // Each raw provider stamp goes through Util.GetDay; no other shaping is applied.
                result[i] = Util.GetDay(f[i]);

            }
            return result;
        }

        /// <summary>
        /// 返回距1970年1月1日的天数
        /// </summary>
        /// <returns></returns>
        public static float[] DAYS1970()
        {
            long[] f = Globals.dataProvider.GetDateArray(s, type, beginDate, endDate, Signal.useRealData);
            if (f == null)
                return null;
            float[] result = new float[f.Length];
            DateTime baseTime = new DateTime(1970, 1, 1);
            for (int i = 0; i < f.Length; i++)
            {
                // TimeSpan.Days keeps only whole days, so a stamp with a time of day counts only
                // the completed days since the base day.
                DateTime dt = Util.GetDateTime(f[i]);
                TimeSpan t = dt.Subtract(baseTime);
                result[i] = t.Days;
            }
            return result;
        }
        /// <summary>
        /// 返回小时
        /// </summary>
        /// <returns></returns>
        public static float[] HOUR()
        {
            long[] f = Globals.dataProvider.GetDateArray(s, type, beginDate, endDate, Signal.useRealData);
            if (f == null)
                return null;
            float[] result = new float[f.Length];
            for (int i = 0; i < f.Length; i++)
            {
                result[i] = Util.GetHour(f[i]);

            }
            return result;
        }
        /// <summary>
        /// 返回当前日期阴历日
        /// </summary>
        public static float[] LDAY()
        {
            return null;
        }
        /// <summary>
        /// 返回当前日期的阴历月
        /// </summary>
        public static float[] LMONTH()
        {
            return null;
        }
        /// <summary>
        /// 返回农历节气数字
        /// </summary>
        public static float[] LSOLARTERM()
        {
            return null;
        }
        public static float[] LSOLARTERMDATE()
        {
            return null;
        }
        public static float[] LSOLARTERMDAY()
        {
            return null;
        }
        public static float[] LYEAR()
        {
            return null;
        }
        /// <summary>
        /// 分钟
        /// </summary>
        /// <returns></returns>
        public static float[] MINUTE()
        {
            long[] f = Globals.dataProvider.GetDateArray(s, type, beginDate, endDate, Signal.useRealData);
            if (f == null)
                return null;
            float[] result = new float[f.Length];
            for (int i = 0; i < f.Length; i++)
            {
                result[i] = Util.GetMinute(f[i]);

            }
            return result;
        }

        public static float[] MONTH()
        {
            int t = (int)type;
            //暂时不支持 1-7分钟线
            if ((t >= 2) && t <= 7)
                return null;
            long[] f = Globals.dataProvider.GetDateArray(s, type, beginDate, endDate, Signal.useRealData);
            if (f == null)
                return null;
            float[] result = new float[f.Length];
            for (int i = 0; i < f.Length; i++)
            {
                result[i] = Util.GetMonth(f[i]);

            }
            return result;
        }

        /// <summary>
        /// 将从0点开始到当前的时间秒数，转换为时间数值
        /// </summary>
        /// <returns></returns>
        public static float[] T0TOTIME(float[] x)
        {
            // Converts in place, so the caller's array becomes the result. Example: 34205 seconds
            // is 9 hours, 30 minutes and 5 seconds, giving 93005; TIMETOT0 does the reverse.
            for (int i = 0; i < x.Length; i++)
            {
                int t = (int)x[i];
                x[i] = t / 3600 * 10000 + t % 3600 / 60 * 100 + t % 60;
            }
            return x;
        }
        public static float[] TIME()
        {
            long[] f = Globals.dataProvider.GetDateArray(s, type, beginDate, endDate, Signal.useRealData);
            if (f == null)
                return null;
            float[] result = new float[f.Length];
            for (int i = 0; i < f.Length; i++)
            {
                // HHMM with no seconds: 9:30 gives 930.
                int hour = Util.GetHour(f[i]);
                int minute = Util.GetMinute(f[i]);
                result[i] = hour * 100 + minute;
            }

            return result;
        }

        public static float[] TIME0()
        {
            long[] f = Globals.dataProvider.GetDateArray(s, type, beginDate, endDate, Signal.useRealData);
            if (f == null)
                return null;
            float[] result = new float[f.Length];
            for (int i = 0; i < f.Length; i++)
            {
                // Seconds since midnight at minute resolution: 9:30 gives 34200, the scale that
                // T0TOTIME reads.
                int hour = Util.GetHour(f[i]);
                int minute = Util.GetMinute(f[i]);
                result[i] = hour * 3600 + minute * 60;
            }

            return result;

        }

        public static float[] TIMETOT0(float[] times)
        {
            float[] result = new float[times.Length];
            for (int i = 0; i < times.Length; i++)
            {
                // Splits HHMMSS into its parts, so 93005 gives 9 × 3600 + 30 × 60 + 5 = 34205; the
                // int cast drops any fraction.
                int time = (int)times[i];
                int hour = time / 10000;
                int minute = (time - hour * 10000) / 100;
                int second = time - hour * 10000 - minute * 100;
                result[i] = hour * 3600 + minute * 60 + second;
            }
            return result;

        }



        public static float[] WEEKDAY()
        {
            long[] f = Globals.dataProvider.GetDateArray(s, type, beginDate, endDate, Signal.useRealData);
            if (f == null)
                return null;
            float[] result = new float[f.Length];
            for (int i = 0; i < f.Length; i++)
            {
                DateTime dt = Util.GetDateTime(f[i]);
                // DayOfWeek numbers Sunday as 0 through Saturday as 6.
                result[i] = (int)dt.DayOfWeek;

            }
            return result;
        }
        /// <summary>
        /// 返回当前K线的年份
        /// </summary>
        public static float[] YEAR()
        {
            int t = (int)type;
            //暂时不支持 1-7分钟线
            if ((t >= 2) && t <= 7)
                return null;
            long[] f = Globals.dataProvider.GetDateArray(s, type, beginDate, endDate, Signal.useRealData);
            if (f == null)
                return null;
            float[] result = new float[f.Length];
            for (int i = 0; i < f.Length; i++)
            {
                result[i] = Util.GetYear(f[i]);
            }
            return result;
        }

        #endregion

        #region 常用字符函数
        /// <summary>
        /// 转换成小写字符串
        /// </summary>
        public static string LOWERSTR(string s)
        {
            // ToLower uses the current culture, and a null string throws; UPPERSTR behaves the
            // same way.
            return s.ToLower();
        }
        /// <summary>
        /// 去掉左边的空格数
        /// </summary>
        public static string LTRIM(string s)
        {
            // TrimStart removes all leading white space, not only spaces; RTRIM's TrimEnd does the
            // same at the other end.
            return s.TrimStart();
        }
        /// <summary>
        /// 返回当前证券归属市场代码
        /// </summary>
        public static string MARKETLABEL()
        {
            // Only the two market types named below have a label; any other type, or no security
            // at all, gives an empty string, as in MARKETNAME.
            if (StockInfo == null)
                return "";
            switch (StockInfo.MarketType)
            {
                case MarketType.SH: return "SH";
                case MarketType.SZ: return "SZ";
                default: return "";
            }
        }


        /// <summary>
        /// 返回当前证券所在的市场名称
        /// </summary>
        public static string MARKETNAME()
        {
            if (StockInfo == null)
                return "";
            switch (StockInfo.MarketType)
            {
                case MarketType.SH: return "上海证券交易所";
                case MarketType.SZ: return "深圳证券交易所";
                default: return "";
            }
        }
        /// <summary>
        /// 数值转换成字符，m=保留m位小数
        /// </summary>
        /// <param name="n"></param>
        /// <param name="m"></param>
        /// <returns></returns>
        public static string NUMTOSTR(float n, int m)
        {
            // Builds a custom format of #0. followed by m zeros, so m = 2 gives #0.00 and 3.2456
            // formats as 3.25; the decimal separator follows the current culture.
            StringBuilder sb = new StringBuilder("#0.");
            for (int i = 0; i < m; i++)
            {
                sb.Append(0);
            }
            return n.ToString(sb.ToString());
        }
        /// <summary>
        /// 去掉右边的空格
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string RTRIM(string s)
        {
            return s.TrimEnd();
        }
        /// <summary>
        /// 返回当前证券的代码
        /// </summary>
        /// <returns></returns>
        public static string STKLABEL()
        {
            if (StockInfo == null)
                return "";
            return StockInfo.StockCode;
        }
        /// <summary>
        /// 比较两个字符串s1-s2，如果s1>s2，则返回大于0的数
        /// </summary>
        public static float STRCMP(string s1, string s2)
        {
            // CompareTo is a culture-sensitive comparison, and only the sign of its result carries
            // meaning.
            return s1.CompareTo(s2);
        }
        /// <summary>
        /// 从第n个字符起查找p，返回其位置（从1开始），找不到返回0
        /// </summary>
        public static float STRFIND(string s, string p, int n)
        {
            if (n <= 0)
                return 0;
            if (n > s.Length)
                return 0;
            // n is 1-based, so the search starts at index n - 1; adding 1 turns a miss of -1 into
            // 0 and a hit into a 1-based position. Example: STRFIND("abcabc", "c", 4) searches
            // from index 3, finds index 5 and returns 6.
            int index = s.IndexOf(p, n - 1);
            index = index + 1;
            return index;
        }
        /// <summary>
        /// 从左边取n个字符
        /// </summary>
        public static string STRLEFT(string s, int n)
        {
            // An n past the end returns the whole string instead of throwing.
            if (n > s.Length)
                return s;
            if (n <= 0)
                return "";
            return s.Substring(0, n);
        }
        /// <summary>
        /// 计算字符串的长度,返回一个中文算一个字符
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static float STRLEN(string s)
        {
            // Counts UTF-16 code units, so each Chinese character in the basic plane counts as
            // one.
            return s.Length;
        }
        /// <summary>
        /// 从第n个字符起取m个字符
        /// </summary>
        /// <param name="s"></param>
        /// <param name="n"></param>
        /// <param name="m"></param>
        /// <returns></returns>
        public static string STRMID(string s, int n, int m)
        {
            // n is 1-based: 0 or less returns the whole string, a value past the end returns an
            // empty one, and an m of 0 or less takes the rest. Example: STRMID("abcdef", 2, 3)
            // gives "bcd".
            if (n <= 0)
                return s;
            if (n > s.Length)
                return "";
            //代码从0开始
            n--;
            if (m <= 0)
                return s.Substring(n);

            try
            {
                // Math.Min caps the length at what remains, so asking for too many characters
                // returns the tail.
                return s.Substring(n, Math.Min(m, s.Length - n));
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// 比较两字符串左边的n个字符
        /// </summary>
        /// <param name="s1"></param>
        /// <param name="s2"></param>
        /// <param name="n"></param>
        /// <returns></returns>
        public static float STRNCMP(string s1, string s2, int n)
        {
            if (n <= 0)
                return 0;
            string sb1 = "";
            // A string shorter than n is compared as empty. Example: ("ab", "abc", 3) compares ""
            // with "abc" and gives a negative number; an n of 0 or less gives 0.
            if (n <= s1.Length)
                sb1 = s1.Substring(0, n);
            else
            {
                sb1 = "";
            }
            string sb2 = "";
            if (n <= s2.Length)
                sb2 = s2.Substring(0, n);
            else
            {
                sb2 = "";
            }
            return sb1.CompareTo(sb2);
        }
        public static string STRRIGHT(string s, int n)
        {
            // Takes the last n characters; an n that is too large returns the whole string, and 0
            // or less returns an empty one.
            if (n > s.Length)
                return s;
            if (n <= 0)
                return "";
            return s.Substring(s.Length - n);
        }
        public static float STRTONUM(string s)
        {
            try
            {
                // float.Parse follows the current culture, and anything it rejects, null included,
                // gives 0.
                return float.Parse(s);
            }
            catch
            {
                return 0;
            }
        }
        public static string UPPERSTR(string s)
        {
            return s.ToUpper();
        }
        #endregion


        #region 系统参数函数



        /// <summary>
        /// 返回一个系统参数
        /// </summary>
        /// <param name="n"></param>
        /// <returns></returns>
        public static float SYSPARAM(int n)
        {
            // Values 1, 4, 5 and 6 come from Signal's cursor and view fields, 2 is always 1 and 3
            // is the bar count from DATACOUNT; any other n gives 0.
            switch (n)
            {
                case 1: return Signal.CurrentCursorPosX;
                case 2: return 1;
                case 3: return (int)DATACOUNT();
                case 4: return Signal.CurrentVisionHigh;
                case 5: return Signal.CurrentVisionLow;
                case 6: return Signal.CurrentCursorPosY;
                default: return 0;
            }
        }
        #endregion
        #region 图形函数
        /// <summary>
        /// 将RGB颜色分量合成颜色数值
        /// </summary>
        /// <param name="r"></param>
        /// <param name="g"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static float COLORRGB(int r, int g, int b)
        {          
            // A component outside 0 to 255 is replaced by 0, not clamped to 255.
            if ((r > 255) || (r < 0))
                r = 0;
            if ((g > 255) || (g < 0))
                g = 0;
            if ((b > 255) || (b < 0))
                b = 0;

            //将RGB颜色值转成16进制格式的字符串
            string R = Convert.ToString(r, 16);
            string G = Convert.ToString(g, 16);
            string B = Convert.ToString(b, 16);


            // Addzero pads one-digit hex values such as a to 0a, so each component fills exactly
            // two places.
            R = Addzero(R);
            G= Addzero(G);
            B = Addzero(B);
            // The six hex digits are parsed back as r × 65536 + g × 256 + b. Example: (255, 0,
            // 128) gives ff0080, which is 16711808; even the largest value stays below 2^24, so a
            // float holds it exactly.
            string rgb= R+ G+ B;
            return Convert.ToInt32(rgb,16);
        }

        /// <summary>
        /// Left-pads with zeros to at least two characters, and longer strings pass through
        /// unchanged.
        /// </summary>
        private static string Addzero(string s)
        {

            while (s.Length<2)
                s = s.Insert(0, "0");
            
            return s;
        }

        #endregion
    }
}
