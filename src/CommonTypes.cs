using System.Collections.Generic;

namespace BRITEZA.IndexCenterCore.Common
{
    /// <summary>
    /// 值类型。One set of kinds under the three vocabularies the files use: the parser's (VAL,
    /// VAL_ARRAY, VAL_INDEX, STR, STR_ARRAY), the checks' (NUMERICVALUE, NUMERICSERIES,
    /// STRINGSERIES) and the evaluator's (SINGLE, MULTIPLE, ARRAY, STRING, STRARRAY). A numeric
    /// series is 0, so a type that is never set (UNKNOWN) is evaluated as a series.
    /// </summary>
    public enum Value_Type
    {
        NUMERICSERIES = 0, VAL_ARRAY = NUMERICSERIES, MULTIPLE = NUMERICSERIES, UNKNOWN = NUMERICSERIES,
        NUMERICVALUE, VAL = NUMERICVALUE, SINGLE = NUMERICVALUE,
        STRINGSERIES, STR = STRINGSERIES, STRING = STRINGSERIES,
        VAL_INDEX, ARRAY = VAL_INDEX,
        STR_ARRAY, STRARRAY = STR_ARRAY,
        COLOR, ERROR, NONE
    }

    /// <summary>
    /// 函数类别。FUN_PAINTING, PAINT_FUN and IS_Drawing all name the drawing functions, and
    /// IS_Self_Define_Function names the array functions.
    /// </summary>
    public enum FUN_TYPE
    {
        FUN_PRICE, FUN_LOGIC, FUN_DMA, FUN_LOGIC2, FUN_FINANCE, FUN_OTHER, FUN_STRING, FUN_TIME,
        FUN_STAT, FUN_STAT2, FUN_SYSTEM, FUN_DRAW, FUN_COLOR, ARRAY_FUN,
        FUN_PAINTING = FUN_DRAW, PAINT_FUN = FUN_DRAW, IS_Drawing = FUN_DRAW,
        IS_Self_Define_Function = ARRAY_FUN
    }

    /// <summary>
    /// 符号种类：变量、参数、输出。
    /// </summary>
    public enum VarType
    {
        VAR, PARA, OUT
    }

    /// <summary>
    /// 数据周期。DAY is the daily line; the minute periods lie between 2 and 7.
    /// </summary>
    public enum DATA_TYPE
    {
        DAILY_LINE = 0, DAY = DAILY_LINE, WEEK = 1, MIN = 2, MIN5 = 3, MIN15 = 4, MIN30 = 5, MIN60 = 6,
        MONTH = 8, YEAR = 9
    }

    public enum MarketType
    {
        SH, SZ
    }

    /// <summary>
    /// 行情除权方式，交给数据提供者。
    /// </summary>
    public enum StockBonusType
    {
        NONE, FORWARD, BACKWARD
    }

    /// <summary>
    /// 证券：代码和市场。
    /// </summary>
    public class StockInfo
    {
        public string StockCode;
        public MarketType MarketType;
    }

    /// <summary>
    /// 外部指数数据缺值时的填充方式。
    /// </summary>
    public enum CustomIndexValueType
    {
        FIRST, NO_FILLING
    }

    /// <summary>
    /// 指标计算结果：输出线、画图元素和所用的参数值。
    /// </summary>
    public class IndexResultSet
    {
        public List<OutputLines> Lines = new List<OutputLines>();
        public List<IPaintingElement> PaintingElements = new List<IPaintingElement>();
        public float[] ParasInfo;
    }
}
