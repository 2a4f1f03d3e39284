/*
 * Holds shared helpers for the engine. There is a reflection invoker and colour parsing from
 * formula keywords. The arithmetic behind the formula operators works on two scalars, a series and
 * a scalar, or two series. There is also splitting of yyyyMMddHHmm dates and indentation for
 * printing the syntax tree. The series helpers all reduce to CalcSingleValue, so one operator
 * table serves every shape of operand. Everything is static except spaces, which reads the shared
 * Globals.level.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Reflection;

namespace BRITEZA.IndexCenterCore
{
    /// <summary>
    /// 公用函数：函数调用、颜色、运算、日期和树结构打印的缩进。
    /// </summary>
    public class Util
    {
        /// <summary>
        /// Calls method with the given arguments; no arguments come as a null array.
        /// </summary>
        public static FastInvokeHandler GetMethodInvoker(MethodInfo method)
        {
            // Every call goes through MethodInfo.Invoke, so an exception thrown by the target
            // arrives wrapped in TargetInvocationException.
            return delegate(object target, object[] parameters)
            {
                return method.Invoke(target, parameters);
            };
        }

        /// <summary>
        /// COLOR 加颜色名（如 COLORRED）或 COLOR 加 RRGGBB 十六进制；其它返回 Color.Empty。
        /// </summary>
        public static Color GetColorByString(string s)
        {
            // The prefix check ignores case, but the rest keeps its case for the lookups below; a
            // null string throws here.
            if (!s.StartsWith("COLOR", StringComparison.OrdinalIgnoreCase))
                return Color.Empty;
            string name = s.Substring(5);
            // A six-character rest is tried as hex first, so COLOR0080FF gives (0,128,255).
            // COLORYELLOW also has six characters, but they are not hex, so it falls through to
            // the name lookup.
            Color c = name.Length == 6 ? GetColor(name) : Color.Empty;
            // Color.FromName does not throw on unknown names, so IsKnownColor decides; COLORXYZ
            // therefore gives Color.Empty.
            if (c.IsEmpty && Color.FromName(name).IsKnownColor)
                c = Color.FromName(name);
            return c;
        }

        /// <summary>
        /// RRGGBB 十六进制文本转换为颜色，如 COLORRGB 所生成的；无法转换时返回 Color.Empty。
        /// </summary>
        public static Color GetColor(string hex)
        {
            int rgb;
            // HexNumber accepts neither a sign nor a 0x prefix. Text too wide for an int fails the
            // parse and gives Color.Empty.
            if (!int.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out rgb))
                return Color.Empty;
            // Alpha is always 255. For example "0080FF" is 0x0080FF, which gives R 0, G 128, B
            // 255.
            return Color.FromArgb(255, (rgb >> 16) & 0xff, (rgb >> 8) & 0xff, rgb & 0xff);
        }

        /// <summary>
        /// 单值运算：+ - * /，比较运算得 1 或 0，AND、OR 以非 0 为真。
        /// </summary>
        public static float CalcSingleValue(float a, float b, TokenType type)
        {
            // Comparisons and logic return 1 or 0, so their results can be fed back as conditions
            // or summed.
            switch (type)
            {
                case TokenType.PLUS: return a + b;
                case TokenType.MINUS: return a - b;
                case TokenType.MUL: return a * b;
                // Float division by zero gives infinity or NaN rather than an exception.
                case TokenType.DIV: return a / b;
                case TokenType.GT: return a > b ? 1 : 0;
                case TokenType.LT: return a < b ? 1 : 0;
                case TokenType.GTEQ: return a >= b ? 1 : 0;
                case TokenType.LTEQ: return a <= b ? 1 : 0;
                // Equality is exact. A NaN operand makes every comparison here 0 except NEQ, which
                // gives 1.
                case TokenType.EQ: return a == b ? 1 : 0;
                case TokenType.NEQ: return a != b ? 1 : 0;
                // Since NaN != 0 is true, NaN counts as true in AND and OR.
                case TokenType.AND: return (a != 0 && b != 0) ? 1 : 0;
                case TokenType.OR: return (a != 0 || b != 0) ? 1 : 0;
                default: throw new NotSupportedException("Unknown operator:" + type);
            }
        }

        /// <summary>
        /// 序列与单值运算；valueOnLeft 为真时单值是左操作数。
        /// </summary>
        public static float[] CalcMToOne(float[] x, float value, TokenType type, bool valueOnLeft)
        {
            float[] r = new float[x.Length];
            for (int i = 0; i < x.Length; i++)
                r[i] = valueOnLeft ? CalcSingleValue(value, x[i], type) : CalcSingleValue(x[i], value, type);
            return r;
        }

        /// <summary>
        /// 序列与序列运算；较短的序列以其最后一个值补齐，所以单元素序列相当于常数。
        /// </summary>
        public static float[] CalcMToM(float[] x, float[] y, TokenType type)
        {
            // The result is as long as the longer input. With x of length 3 and y of length 1,
            // y[0] pairs with every x. An empty array beside a longer one reads index -1 and
            // throws.
            int length = Math.Max(x.Length, y.Length);
            float[] r = new float[length];
            for (int i = 0; i < length; i++)
                r[i] = CalcSingleValue(i < x.Length ? x[i] : x[x.Length - 1], i < y.Length ? y[i] : y[y.Length - 1], type);
            return r;
        }

        /// <summary>
        /// 逻辑非：先保留三位小数，为 0 得 1，否则得 0。
        /// </summary>
        public static float[] CalcNotValue(float[] x)
        {
            float[] r = new float[x.Length];
            for (int i = 0; i < x.Length; i++)
                r[i] = (float)Math.Round(x[i], 3, MidpointRounding.ToEven) == 0f ? 1f : 0f;
            return r;
        }

        // 日期为 yyyyMMddHHmm 形式的长整数，如 201506030930。
        public static int GetYear(long date)
        {
            // For 201506030930, dividing by 10^8 gives 2015; in the same way the month is 6, the
            // day 3, the hour 9 and the minute 30.
            return (int)(date / 100000000);
        }
        public static int GetMonth(long date)
        {
            return (int)(date / 1000000 % 100);
        }
        public static int GetDay(long date)
        {
            return (int)(date / 10000 % 100);
        }
        public static int GetHour(long date)
        {
            return (int)(date / 100 % 100);
        }
        public static int GetMinute(long date)
        {
            return (int)(date % 100);
        }
        public static DateTime GetDateTime(long date)
        {
            // Seconds are always 0. A date whose month or day is 0, such as 0 itself, makes the
            // DateTime constructor throw.
            return new DateTime(GetYear(date), GetMonth(date), GetDay(date), GetHour(date), GetMinute(date), 0);
        }

        /// <summary>
        /// 树结构打印的缩进，每层四个空格。
        /// </summary>
        public string spaces()
        {
            // At level 2 this gives eight spaces, matching the nested WHILE body in the
            // tree-printing test.
            return new string(' ', Globals.level * 4);
        }
    }
}
