/*
 * Builds the fixed catalogue of built-in formula functions and line-style keywords, and exposes
 * both through two static read-only properties. Each catalogue entry nests two helpers: FUN_NAME
 * packs the function's spellings into a string array, and DEFINE_FUN wraps that array into a
 * FUNC_DEF together with an integer, a FUN_TYPE category and a check name. Both tables are static
 * field initializers. The runtime builds them once, before the class is first used, and callers
 * reach them only through FunctionsDefintion and LineStyleTokens.
 */
using BRITEZA.IndexCenterCore.Common;

namespace BRITEZA.IndexCenterCore
{
    /// <summary>
    /// Holds no instance state; all data lives in static fields. The function table is laid out in
    /// blocks by category: price series, math, series functions (FUN_DMA), conditional and logical,
    /// finance, other, string, time, statistics, system, drawing, and the closing COLORRGB entry.
    /// Entries with the same argument shape reuse one check name. For example, MAX, MIN and
    /// DATEDIFF all pair the integer 2 with MAX_STYLE_CHECK, while MA, HHV, SUM and STD pair 2 with
    /// DMA_STYLE_CHECK. A new entry should copy the integer and check name of an existing entry
    /// with the same shape.
    /// </summary>
    public class CommonDefinition
    {
        /// <summary>
        /// 系统函数定义
        /// </summary>
        private static FUNC_DEF [] Functions_Def=
        {
            DEFINE_FUN(FUN_NAME("HIGH","最高价","H"),0,FUN_TYPE.FUN_PRICE,"NON_PARAM_CHECK"),
            DEFINE_FUN(FUN_NAME("LOW","最低价","L"),0,FUN_TYPE.FUN_PRICE,"NON_PARAM_CHECK"),
            DEFINE_FUN(FUN_NAME("OPEN","开盘价","O"),0,FUN_TYPE.FUN_PRICE,"NON_PARAM_CHECK"),
            DEFINE_FUN(FUN_NAME("CLOSE","收盘价","C"),0,FUN_TYPE.FUN_PRICE,"NON_PARAM_CHECK"),
            DEFINE_FUN(FUN_NAME("AMOUNT","成交额"),0,FUN_TYPE.FUN_PRICE,"NON_PARAM_CHECK"),
            DEFINE_FUN(FUN_NAME("VOL","成交量","V"),0,FUN_TYPE.FUN_PRICE,"NON_PARAM_CHECK"),

            DEFINE_FUN(FUN_NAME("ABS","绝对值"),1,FUN_TYPE.FUN_LOGIC,"SINGLE_PARAM_CHECK"),
            DEFINE_FUN(FUN_NAME("ACOS","反余弦值"),1,FUN_TYPE.FUN_LOGIC,"SINGLE_PARAM_CHECK"),
            DEFINE_FUN(FUN_NAME("ASIN","反正弦值"),1,FUN_TYPE.FUN_LOGIC,"SINGLE_PARAM_CHECK"),
            DEFINE_FUN(FUN_NAME("ATAN","反正切值"),1,FUN_TYPE.FUN_LOGIC,"SINGLE_PARAM_CHECK"),
            DEFINE_FUN(FUN_NAME("CEILING","向上舍入"),1,FUN_TYPE.FUN_LOGIC,"SINGLE_PARAM_CHECK"),
            DEFINE_FUN(FUN_NAME("COS","余弦值"),1,FUN_TYPE.FUN_LOGIC,"SINGLE_PARAM_CHECK"),
            DEFINE_FUN(FUN_NAME("EXP","指数"),1,FUN_TYPE.FUN_LOGIC,"SINGLE_PARAM_CHECK"),
            DEFINE_FUN(FUN_NAME("FLOOR","向下舍入"),1,FUN_TYPE.FUN_LOGIC,"SINGLE_PARAM_CHECK"),
            DEFINE_FUN(FUN_NAME("FRACPART","取小数部分"),1,FUN_TYPE.FUN_LOGIC,"SINGLE_PARAM_CHECK"),
            DEFINE_FUN(FUN_NAME("INTPART","取整"),1,FUN_TYPE.FUN_LOGIC,"SINGLE_PARAM_CHECK"),
            DEFINE_FUN(FUN_NAME("LN","自然对数"),1,FUN_TYPE.FUN_LOGIC,"SINGLE_PARAM_CHECK"),
            DEFINE_FUN(FUN_NAME("LOG","十为底的对数"),1,FUN_TYPE.FUN_LOGIC,"SINGLE_PARAM_CHECK"),
            DEFINE_FUN(FUN_NAME("MAX","最大值"),2,FUN_TYPE.FUN_LOGIC,"MAX_STYLE_CHECK"),
            DEFINE_FUN(FUN_NAME("MIN","最小值"),2,FUN_TYPE.FUN_LOGIC,"MAX_STYLE_CHECK"),
            DEFINE_FUN(FUN_NAME("MOD","取模"),2,FUN_TYPE.FUN_LOGIC,"MOD_STYLE_CHECK"),
            DEFINE_FUN(FUN_NAME("POW","乘幂"),2,FUN_TYPE.FUN_LOGIC,"MOD_STYLE_CHECK"),
            DEFINE_FUN(FUN_NAME("RAND","随机数"),1,FUN_TYPE.FUN_LOGIC,"SINGLE_PARAM_CHECK"),
            DEFINE_FUN(FUN_NAME("REVERSE","求相反数"),1,FUN_TYPE.FUN_LOGIC,"SINGLE_PARAM_CHECK"),
            DEFINE_FUN(FUN_NAME("ROUND","四舍五入为整数"),1,FUN_TYPE.FUN_LOGIC,"SINGLE_PARAM_CHECK"),
            DEFINE_FUN(FUN_NAME("SGN","符号值"),1,FUN_TYPE.FUN_LOGIC,"SINGLE_PARAM_CHECK"),
            DEFINE_FUN(FUN_NAME("SIN","正弦值"),1,FUN_TYPE.FUN_LOGIC,"SINGLE_PARAM_CHECK"),
            DEFINE_FUN(FUN_NAME("SQRT","开平方"),1,FUN_TYPE.FUN_LOGIC,"SINGLE_PARAM_CHECK"),
            DEFINE_FUN(FUN_NAME("TAN","正切值"),1,FUN_TYPE.FUN_LOGIC,"SINGLE_PARAM_CHECK"),

            DEFINE_FUN(FUN_NAME("BACKSET","向前赋值"),2,FUN_TYPE.FUN_DMA,"DMA_STYLE_CHECK"),
            DEFINE_FUN(FUN_NAME("BARSCOUNT","有效值周期数"),1,FUN_TYPE.FUN_DMA,"BARSCOUNT_CHECK"),
            DEFINE_FUN(FUN_NAME("BARSLAST","上一次条件成立位置"),1,FUN_TYPE.FUN_DMA,"BARSCOUNT_CHECK"),
            DEFINE_FUN(FUN_NAME("BARSLASTCOUNT"),1,FUN_TYPE.FUN_DMA,"BARSCOUNT_CHECK"),
            DEFINE_FUN(FUN_NAME("BARSSINCE","第一个条件成立位置"),1,FUN_TYPE.FUN_DMA,"BARSCOUNT_CHECK"),
            DEFINE_FUN(FUN_NAME("CONST"),1,FUN_TYPE.FUN_DMA,"SINGLE_PARAM_CHECK2"),
            DEFINE_FUN(FUN_NAME("COUNT","统计总数"),2,FUN_TYPE.FUN_DMA,"DMA_STYLE_CHECK"),
            DEFINE_FUN(FUN_NAME("CURRBARSCOUNT"),0,FUN_TYPE.FUN_DMA,"NON_PARAM_CHECK"),
            DEFINE_FUN(FUN_NAME("DRAWNULL","无效数"),0,FUN_TYPE.FUN_DMA,"NON_PARAM_CHECK2"),
            DEFINE_FUN(FUN_NAME("DMA","动态移动平均"),2,FUN_TYPE.FUN_DMA,"DMA_STYLE_CHECK"),
            DEFINE_FUN(FUN_NAME("EMA","指数平滑移动平均","EXPMA"),2,FUN_TYPE.FUN_DMA,"DMA_STYLE_CHECK"),
            DEFINE_FUN(FUN_NAME("FILTER","信号过滤"),2,FUN_TYPE.FUN_DMA,"DMA_STYLE_CHECK"),
            DEFINE_FUN(FUN_NAME("FILTERX","反向信号过滤"),2,FUN_TYPE.FUN_DMA,"DMA_STYLE_CHECK"),
            DEFINE_FUN(FUN_NAME("HHV","最高值"),2,FUN_TYPE.FUN_DMA,"DMA_STYLE_CHECK"),
            DEFINE_FUN(FUN_NAME("HHVBARS","上一高点位置"),2,FUN_TYPE.FUN_DMA,"DMA_STYLE_CHECK"),
            DEFINE_FUN(FUN_NAME("HOD","高值名次"),2,FUN_TYPE.FUN_DMA,"DMA_STYLE_CHECK"),
            DEFINE_FUN(FUN_NAME("LLV","最低值"),2,FUN_TYPE.FUN_DMA,"DMA_STYLE_CHECK"),
            DEFINE_FUN(FUN_NAME("LLVBARS","上一低点位置"),2,FUN_TYPE.FUN_DMA,"DMA_STYLE_CHECK"),
            DEFINE_FUN(FUN_NAME("LOD","低值名次"),2,FUN_TYPE.FUN_DMA,"DMA_STYLE_CHECK"),
            DEFINE_FUN(FUN_NAME("MA","简单移动平均"),2,FUN_TYPE.FUN_DMA,"DMA_STYLE_CHECK"),
            DEFINE_FUN(FUN_NAME("REF","向前引用"),2,FUN_TYPE.FUN_DMA,"DMA_STYLE_CHECK"),
            DEFINE_FUN(FUN_NAME("REFX","向后引用"),2,FUN_TYPE.FUN_DMA,"DMA_STYLE_CHECK"),
            DEFINE_FUN(FUN_NAME("SETVAL","周期设值"),4,FUN_TYPE.FUN_DMA,"SETVAL_CHECK"),
            DEFINE_FUN(FUN_NAME("SMA","移动平均"),3,FUN_TYPE.FUN_DMA,"SMA_STYLE_CHECK"),
            DEFINE_FUN(FUN_NAME("SUM","求和"),2,FUN_TYPE.FUN_DMA,"DMA_STYLE_CHECK"),
            DEFINE_FUN(FUN_NAME("SUMBARS","累加到指定周期数"),2,FUN_TYPE.FUN_DMA,"SUMBARS_CHECK"),
            DEFINE_FUN(FUN_NAME("TMA","递归移动平均"),3,FUN_TYPE.FUN_DMA,"SMA_STYLE_CHECK"),
            DEFINE_FUN(FUN_NAME("TR","真实波幅"),0,FUN_TYPE.FUN_DMA,"NON_PARAM_CHECK"),
            DEFINE_FUN(FUN_NAME("WMA","加权移动平均"),2,FUN_TYPE.FUN_DMA,"DMA_STYLE_CHECK"),

            DEFINE_FUN(FUN_NAME("ALL","一直存在","EVERY"),2,FUN_TYPE.FUN_LOGIC2,"DMA_STYLE_CHECK"),
            DEFINE_FUN(FUN_NAME("ANY","存在","EXIST"),2,FUN_TYPE.FUN_LOGIC2,"DMA_STYLE_CHECK"),
            DEFINE_FUN(FUN_NAME("BETWEEN","介于"),3,FUN_TYPE.FUN_LOGIC2,"IF_CHECK"),
            DEFINE_FUN(FUN_NAME("CROSS","交叉函数"),2,FUN_TYPE.FUN_LOGIC2,"CROSS_CHECK"),
            DEFINE_FUN(FUN_NAME("IF","条件函数"),3,FUN_TYPE.FUN_LOGIC2,"IF_CHECK"),
            DEFINE_FUN(FUN_NAME("ISDOWN","当日收阴"),0,FUN_TYPE.FUN_LOGIC2,"NON_PARAM_CHECK"),
            DEFINE_FUN(FUN_NAME("ISEQUAL","当日收平"),0,FUN_TYPE.FUN_LOGIC2,"NON_PARAM_CHECK"),
            DEFINE_FUN(FUN_NAME("ISLASTBAR","是否最后一个周期"),0,FUN_TYPE.FUN_LOGIC2,"NON_PARAM_CHECK"),
            DEFINE_FUN(FUN_NAME("ISUP","当日收阳"),0,FUN_TYPE.FUN_LOGIC2,"NON_PARAM_CHECK"),
            DEFINE_FUN(FUN_NAME("LAST","持续存在"),3,FUN_TYPE.FUN_LOGIC2,"LAST_CHECK"),
            DEFINE_FUN(FUN_NAME("LONGCROSS","维持交叉函数"),3,FUN_TYPE.FUN_LOGIC2,"LAST_CHECK"),
            DEFINE_FUN(FUN_NAME("RANGE","范围"),3,FUN_TYPE.FUN_LOGIC2,"IF_CHECK"),
            DEFINE_FUN(FUN_NAME("VALUEWHEN","条件跟随"),2,FUN_TYPE.FUN_LOGIC2,"VALUEWHEN_CHECK"),
            DEFINE_FUN(FUN_NAME("FINANCE"),3,FUN_TYPE.FUN_FINANCE,"FINANCE_CHECK"),

            DEFINE_FUN(FUN_NAME("CAPITAL","流通盘大小"),0,FUN_TYPE.FUN_OTHER,"NON_PARAM_CHECK2"),
            DEFINE_FUN(FUN_NAME("DATACOUNT","序列数据量"),0,FUN_TYPE.FUN_OTHER,"NON_PARAM_CHECK2"),
            DEFINE_FUN(FUN_NAME("LOWERSTR","小写字符串"),1,FUN_TYPE.FUN_STRING,"SINGLE_STR_CHECK"),
            DEFINE_FUN(FUN_NAME("LTRIM","除去开始空格"),1,FUN_TYPE.FUN_STRING,"SINGLE_STR_CHECK"),
            DEFINE_FUN(FUN_NAME("MARKETLABEL","市场代码","STKMARKET"),0,FUN_TYPE.FUN_STRING,"NON_PARAM_CHECK3"),
            DEFINE_FUN(FUN_NAME("MARKETNAME","市场名称"),0,FUN_TYPE.FUN_STRING,"NON_PARAM_CHECK3"),
            DEFINE_FUN(FUN_NAME("NUMTOSTR","数字转化为字符串"),2,FUN_TYPE.FUN_STRING,"NUM_TO_STR_CHECK"),
            DEFINE_FUN(FUN_NAME("RTRIM","除去尾部空格"),1,FUN_TYPE.FUN_STRING,"SINGLE_STR_CHECK"),
            DEFINE_FUN(FUN_NAME("STKLABEL","品种代码"),0,FUN_TYPE.FUN_STRING,"NON_PARAM_CHECK3"),
            DEFINE_FUN(FUN_NAME("STRCMP","字符串比较"),2,FUN_TYPE.FUN_STRING,"STRCMP_CHECK"),
            DEFINE_FUN(FUN_NAME("STRFIND","查找字符串"),3,FUN_TYPE.FUN_STRING,"STRFIND_CHECK"),
            DEFINE_FUN(FUN_NAME("STRLEFT","字符串的左部"),2,FUN_TYPE.FUN_STRING,"STRLEFT_CHECK"),
            DEFINE_FUN(FUN_NAME("STRLEN","字符串长度"),1,FUN_TYPE.FUN_STRING,"STR_TO_NUM_CHECK"),
            DEFINE_FUN(FUN_NAME("STRMID","字符串的中部"),3,FUN_TYPE.FUN_STRING,"STRMID_CHECK"),
            DEFINE_FUN(FUN_NAME("STRNCMP","部分字符串比较"),3,FUN_TYPE.FUN_STRING,"STRFIND_CHECK"),
            DEFINE_FUN(FUN_NAME("STRRIGHT","字符串的右部"),2,FUN_TYPE.FUN_STRING,"STRLEFT_CHECK"),
            DEFINE_FUN(FUN_NAME("STRTONUM","字符串转化为数字"),1,FUN_TYPE.FUN_STRING,"STR_TO_NUM_CHECK"),
            DEFINE_FUN(FUN_NAME("UPPERSTR","大写字符串"),1,FUN_TYPE.FUN_STRING,"SINGLE_STR_CHECK"),

            DEFINE_FUN(FUN_NAME("BARPOS","数据位置"),0,FUN_TYPE.FUN_TIME,"NON_PARAM_CHECK"),
            DEFINE_FUN(FUN_NAME("BARSTATUS","数据位置状态"),0,FUN_TYPE.FUN_TIME,"NON_PARAM_CHECK"),
            DEFINE_FUN(FUN_NAME("CURRENTDATE","当前日期"),0,FUN_TYPE.FUN_TIME,"NON_PARAM_CHECK2"),
            DEFINE_FUN(FUN_NAME("CURRENTTIME","当前时间"),0,FUN_TYPE.FUN_TIME,"NON_PARAM_CHECK2"),
            DEFINE_FUN(FUN_NAME("D1970TODATE"),1,FUN_TYPE.FUN_TIME,"NON_PARAM_CHECK"),
            DEFINE_FUN(FUN_NAME("DATE","年月日"),0,FUN_TYPE.FUN_TIME,"NON_PARAM_CHECK"),
            DEFINE_FUN(FUN_NAME("DATEDIFF","间隔天数"),2,FUN_TYPE.FUN_TIME,"MAX_STYLE_CHECK"),
            DEFINE_FUN(FUN_NAME("DATETOD1970","日期转换为1970日"),1,FUN_TYPE.FUN_TIME,"NON_PARAM_CHECK"),
            DEFINE_FUN(FUN_NAME("DAY","日期"),0,FUN_TYPE.FUN_TIME,"NON_PARAM_CHECK"),
            DEFINE_FUN(FUN_NAME("DAYS1970","天数"),0,FUN_TYPE.FUN_TIME,"NON_PARAM_CHECK"),
            DEFINE_FUN(FUN_NAME("HOUR","小时"),0,FUN_TYPE.FUN_TIME,"NON_PARAM_CHECK"),
            DEFINE_FUN(FUN_NAME("MINUTE","分钟"),0,FUN_TYPE.FUN_TIME,"NON_PARAM_CHECK"),
            DEFINE_FUN(FUN_NAME("MONTH","月份"),0,FUN_TYPE.FUN_TIME,"NON_PARAM_CHECK"),
            DEFINE_FUN(FUN_NAME("T0TOTIME","秒数转换为时间"),1,FUN_TYPE.FUN_TIME,"NON_PARAM_CHECK"),
            DEFINE_FUN(FUN_NAME("TIME","时分秒"),0,FUN_TYPE.FUN_TIME,"NON_PARAM_CHECK"),
            DEFINE_FUN(FUN_NAME("TIME0","秒数"),0,FUN_TYPE.FUN_TIME,"NON_PARAM_CHECK"),
            DEFINE_FUN(FUN_NAME("TIMETOT0","时间转化为秒数"),1,FUN_TYPE.FUN_TIME,"NON_PARAM_CHECK"),
            DEFINE_FUN(FUN_NAME("WEEKDAY","星期"),0,FUN_TYPE.FUN_TIME,"NON_PARAM_CHECK"),
            DEFINE_FUN(FUN_NAME("YEAR","年份"),0,FUN_TYPE.FUN_TIME,"NON_PARAM_CHECK"),

            DEFINE_FUN(FUN_NAME("AVEDEV","平均绝对偏差"),2,FUN_TYPE.FUN_STAT,"DMA_STYLE_CHECK"),
            DEFINE_FUN(FUN_NAME("DEVSQ","数据偏差平方和"),2,FUN_TYPE.FUN_STAT,"DMA_STYLE_CHECK"),
            DEFINE_FUN(FUN_NAME("FORCAST","线性回归预测值"),2,FUN_TYPE.FUN_STAT,"DMA_STYLE_CHECK"),
            DEFINE_FUN(FUN_NAME("SLOPE","线性回归斜率"),2,FUN_TYPE.FUN_STAT,"DMA_STYLE_CHECK"),
            DEFINE_FUN(FUN_NAME("STD","估算标准差"),2,FUN_TYPE.FUN_STAT,"DMA_STYLE_CHECK"),
            DEFINE_FUN(FUN_NAME("STDP","总体标准差"),2,FUN_TYPE.FUN_STAT,"DMA_STYLE_CHECK"),
            DEFINE_FUN(FUN_NAME("VAR","估算样本方差"),2,FUN_TYPE.FUN_STAT,"DMA_STYLE_CHECK"),
            DEFINE_FUN(FUN_NAME("VARP","总体样本方差"),2,FUN_TYPE.FUN_STAT,"DMA_STYLE_CHECK"),
            DEFINE_FUN(FUN_NAME("COVAR","协方差"),3,FUN_TYPE.FUN_STAT2),
            DEFINE_FUN(FUN_NAME("RELATE","相关系数","CORR"),3,FUN_TYPE.FUN_STAT2),

            DEFINE_FUN(FUN_NAME("SYSPARAM"),1,FUN_TYPE.FUN_SYSTEM,"SINGLE_PARAM_CHECK2"),

            DEFINE_FUN(FUN_NAME("DRAWBKBMP","画背景图"),2,FUN_TYPE.FUN_DRAW),
            DEFINE_FUN(FUN_NAME("DRAWGBK","画渐变背景图"),4,FUN_TYPE.FUN_DRAW),
            DEFINE_FUN(FUN_NAME("DRAWICON","画图标"),3,FUN_TYPE.FUN_DRAW),
            DEFINE_FUN(FUN_NAME("DRAWLINE","画直线"),5,FUN_TYPE.FUN_DRAW),
            DEFINE_FUN(FUN_NAME("DRAWNUMBER","显示数字"),4,FUN_TYPE.FUN_DRAW),
            DEFINE_FUN(FUN_NAME("DRAWSL","画斜线"),5,FUN_TYPE.FUN_DRAW),
            DEFINE_FUN(FUN_NAME("DRAWTEXT","显示文字"),3,FUN_TYPE.FUN_DRAW),
            DEFINE_FUN(FUN_NAME("DRAWTEXTEX","指定位置显示文字"),5,FUN_TYPE.FUN_DRAW),
            DEFINE_FUN(FUN_NAME("FILLRGN","画区间彩带"),3,FUN_TYPE.FUN_DRAW),
            DEFINE_FUN(FUN_NAME("KLINE","画K线"),5,FUN_TYPE.FUN_DRAW),
            DEFINE_FUN(FUN_NAME("PARTLINE","画分段线"),2,FUN_TYPE.FUN_DRAW),
            DEFINE_FUN(FUN_NAME("POLYLINE","画折线"),2,FUN_TYPE.FUN_DRAW),
            DEFINE_FUN(FUN_NAME("STICKLINE","画柱线"),5,FUN_TYPE.FUN_DRAW),
            DEFINE_FUN(FUN_NAME("VERTLINE","画垂直线"),1,FUN_TYPE.FUN_DRAW),
             
            DEFINE_FUN(FUN_NAME("COLORRGB","RGB颜色值"),3,FUN_TYPE.FUN_COLOR,"COLORRGB_CHECK")//FUN_COLOR到此为止                 
        };

        /// <summary>
        /// 线型定义:线颜色=默认指标色
        /// </summary>
        private static string[] LineStyles ={ "CIRCLEDOT", "COLORSTICK", "CROSSDOT", 
                                              "LINEDASH", "LINEDASHDOT", "LINEDOT", 
                                              "LINESTICK", "POINTDOT", "STICK", 
                                              "VOLSTICK", "小圆圈线", "彩色棒状线", 
                                              "长虚线", "短虚线", "长短虚线", 
                                              "点状线", "棒状指标线", "棒状线",
                                              "成交量柱状线"};
        /// <summary>
        /// 定义函数 
        /// </summary>
        private static FUNC_DEF DEFINE_FUN(string[] s,int num,FUN_TYPE type,string checkfun)
        {
            // Every entry that names a check routine is built through this overload. The check
            // name is passed through unchanged as a plain string, so a misspelling is not caught
            // when the table is built. Names that differ only by a suffix, such as
            // NON_PARAM_CHECK, NON_PARAM_CHECK2 and NON_PARAM_CHECK3, are separate values, so
            // choose the suffix deliberately.
            return new FUNC_DEF(s,num,type,checkfun);
        }
        /// <summary>
        /// Overload for entries that carry no check name. COVAR, RELATE and every FUN_DRAW entry
        /// from DRAWBKBMP through VERTLINE use this form; every other entry supplies a check
        /// string.
        /// </summary>
        private static FUNC_DEF DEFINE_FUN(string[] s, int num, FUN_TYPE type)
        {
            // Supplies an empty string as the check name rather than null. The table's call sites
            // pass string literals to the other overload, so every entry receives a non-null check
            // name from both overloads.
            return new FUNC_DEF(s, num, type,"");
        }
        /// <summary>
        /// Accepts one to three spellings in a fixed order: the primary token, then an optional
        /// Chinese description, then an optional alternative token. For example,
        /// FUN_NAME("HIGH","最高价","H") yields a three-element array, FUN_NAME("ALL","一直存在","EVERY")
        /// gives EVERY as the third element, and FUN_NAME("BARSLASTCOUNT") yields a one-element
        /// array with no description. Keep this order when adding entries, because the position of
        /// each string is the only thing that tells them apart.
        /// </summary>
        private static string[] FUN_NAME(params string[] s)
        {
            // Returns the params array itself without copying it. Each call site passes separate
            // literals, so the compiler builds a fresh array for each call and no two table
            // entries share a name array.
            return s;
        }




        #region Functions
        /// <summary>
        /// Exposes the function table in declaration order, which keeps the FUN_TYPE blocks
        /// together. Only a getter is defined, so outside code cannot replace the field. However,
        /// the array it returns and the FUNC_DEF objects inside it are the single static instances
        /// the whole process shares.
        /// </summary>
        public static FUNC_DEF[] FunctionsDefintion
        {
            // Returns the stored reference rather than a copy. If a caller assigns into an
            // element, every later reader of FunctionsDefintion sees the change for the rest of
            // the process.
            get { return Functions_Def; }
        }
        #endregion 

        #region LineStyleTokens
        /// <summary>
        /// Exposes the line-style keywords. The English tokens come first, CIRCLEDOT through
        /// VOLSTICK in alphabetical order, followed by the Chinese labels. The field's summary
        /// states that a line drawn with any of these styles takes the indicator's default color,
        /// so none of these tokens carries a color of its own.
        /// </summary>
        public static string[] LineStyleTokens
        {
            // Like the function table, this returns the shared static array itself, so a change a
            // caller makes to an element affects every other caller of LineStyleTokens.
            get { return LineStyles; }
        }
        #endregion 
    }
}
