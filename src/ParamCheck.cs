/*
 * Type rules for built-in function calls, each taking the argument types in call order and
 * returning a CheckInfo with hasError and the call's result type. The no-argument variants take no
 * list and only choose the result type. The others index varList by position without checking its
 * length, so the caller must pass at least as many entries as each rule reads. For most numeric
 * functions both NUMERICVALUE and NUMERICSERIES are accepted. The string functions require
 * STRINGSERIES and single numeric values.
 */
using System.Collections.Generic;
using BRITEZA.IndexCenterCore.Common;

namespace BRITEZA.IndexCenterCore
{
    /// <summary>
    /// 单函数数据以及单函数指标函数获取的数据
    /// </summary>
    sealed class ParamCheck
    {
        public static CheckInfo NON_PARAM_CHECK()
        {
            return new CheckInfo();
        }
        /// <summary>
        /// NON_PARAM_CHECK2 and NON_PARAM_CHECK3 differ from NON_PARAM_CHECK only in the type
        /// passed to the constructor.
        /// </summary>
        public static CheckInfo NON_PARAM_CHECK2()
        {
            return new CheckInfo(Value_Type.NUMERICVALUE);
        }
        public static CheckInfo NON_PARAM_CHECK3() {
            return new CheckInfo(Value_Type.STRINGSERIES);
        }
        public static CheckInfo SINGLE_PARAM_CHECK(List<Value_Type> varList)
        {
            //单个参数的值式值类型，或序列类型
            //该方法是用于单函数数据检查的
            //类似：abs中只能是数字类型，序列类型，类型区分
            CheckInfo result = new CheckInfo();
            // Only the first entry is read, so extra arguments pass unchecked. A value stays a
            // value and a series stays a series: [NUMERICSERIES] yields NUMERICSERIES with no
            // error.
            if (varList[0] == Value_Type.NUMERICVALUE)
            {
                result.type = Value_Type.NUMERICVALUE;
                return result;
            }
            else if (varList[0] == Value_Type.NUMERICSERIES)
            {
                result.type = Value_Type.NUMERICSERIES;
                return result;
            }
            else
            {
                // A string series lands here: hasError is set and type keeps whatever the
                // constructor gave it.
                result.hasError = true;
            }
            return result;
        }
        public static CheckInfo SINGLE_PARAM_CHECK2(List<Value_Type> varList)
        {
            //该方法是做单函数指标的检查，不检查参数
            //返回值是数值类型
            return new CheckInfo(Value_Type.NUMERICVALUE); 
        }
        public static CheckInfo FINANCE_CHECK(List<Value_Type> varList)
        {
            //该方法是用于财务函数类型的检查，返回值是数值类型
            //参数必须为数值类型或数值序列类型
            CheckInfo result = new CheckInfo(Value_Type.NUMERICVALUE);
            // With one argument only that argument is tested, and the result stays NUMERICVALUE
            // whether the input was a value or a series.
            if (varList.Count == 1)
            {
                result.hasError = varList[0]!=Value_Type.NUMERICVALUE && varList[0]!=Value_Type.NUMERICSERIES;
                return result;
            }
            // Any other count is treated as three arguments. For example, [NUMERICVALUE,
            // STRINGSERIES, NUMERICSERIES] sets hasError because of the second entry.
            result.hasError = (varList[0] != Value_Type.NUMERICVALUE && varList[0] != Value_Type.NUMERICSERIES) || 
                                (varList[1] != Value_Type.NUMERICVALUE && varList[1] != Value_Type.NUMERICSERIES) ||
                                (varList[2] != Value_Type.NUMERICVALUE && varList[2] != Value_Type.NUMERICSERIES);
            return result;
        }
        public static CheckInfo MAX_STYLE_CHECK(List<Value_Type> varList)
        {
            //该方法是专门用于max检查
            //参数：第一个参数和第二个参数都必须是数值类型或数值序列类型
            CheckInfo result = new CheckInfo();
            // The first argument seeds the type. An invalid first argument sets hasError, but the
            // second argument below still updates type.
            if (varList[0] == Value_Type.NUMERICVALUE)
            {
                result.type = Value_Type.NUMERICVALUE;
            }
            else if (varList[0] == Value_Type.NUMERICSERIES)
            {
                result.type = Value_Type.NUMERICSERIES;
            }
            else
            {
                result.hasError = true;
            }
            if (varList[1] == Value_Type.NUMERICVALUE)
            {
                // A series wins over a value: [NUMERICSERIES, NUMERICVALUE] stays NUMERICSERIES,
                // and [NUMERICVALUE, NUMERICSERIES] becomes NUMERICSERIES below. The result is a
                // value only when both are values.
                result.type = result.type == Value_Type.NUMERICSERIES ? Value_Type.NUMERICSERIES : Value_Type.NUMERICVALUE;
            }
            else if (varList[1] == Value_Type.NUMERICSERIES)
            {
                result.type = Value_Type.NUMERICSERIES;
            }
            else
            {
                result.hasError = true;
            }
            return result;
        }
        public static CheckInfo MOD_STYLE_CHECK(List<Value_Type> varList)
        {
            //该方法是专门用于mod（取余）检查
            //参数：第一个参数值数值类型或数值序列类型，第二个参数必须是数值类型或数值序列类型
            CheckInfo result = new CheckInfo();
            if (varList[0] == Value_Type.NUMERICVALUE)
            {
                result.type = Value_Type.NUMERICVALUE;
            }
            else if (varList[0] == Value_Type.NUMERICSERIES)
            {
                result.type = Value_Type.NUMERICSERIES;
            }
            else
            {
                result.hasError = true;
            }
            // The second argument is only validated and never changes the type, so [NUMERICVALUE,
            // NUMERICSERIES] passes as NUMERICVALUE.
            if (varList[1] != Value_Type.NUMERICVALUE && varList[1] != Value_Type.NUMERICSERIES)
            {
                result.hasError = true;
            }
            return result;
        }
        public static CheckInfo DMA_STYLE_CHECK(List<Value_Type> varList)
        {
            //该方法是专门用于dma检查，类型单序列
            //参数：第一个参数值数值序列类型，第二个参数必须是数值类型或数值序列类型
            CheckInfo result = new CheckInfo();
            // A single numeric value as the first argument is an error here, and the second
            // argument never affects the type.
            if (varList[0] == Value_Type.NUMERICSERIES)
            {
                result.type = Value_Type.NUMERICSERIES;
            }
            else
            {
                result.hasError = true;
            }
            if (varList[1] != Value_Type.NUMERICVALUE && varList[1] != Value_Type.NUMERICSERIES)
            {
                result.hasError = true;
            }
            return result;
        }
        public static CheckInfo SMA_STYLE_CHECK(List<Value_Type> varList)
        {
            //该方法是专门用于sma检查，类型单序列
            //参数：第一个参数值数值序列类型，第二第三个参数必须是数值类型或数值序列类型
            CheckInfo result = new CheckInfo();
            if (varList[0] == Value_Type.NUMERICSERIES)
            {
                result.type = Value_Type.NUMERICSERIES;
            }
            else
            {
                result.hasError = true;
            }
            // Same rule as DMA_STYLE_CHECK with one more validated argument, so three entries are
            // read.
            if (varList[1] != Value_Type.NUMERICVALUE && varList[1] != Value_Type.NUMERICSERIES)
            {
                result.hasError = true;
            }
            if (varList[2] != Value_Type.NUMERICVALUE && varList[2] != Value_Type.NUMERICSERIES)
            {
                result.hasError = true;
            }
            return result;
        }
        public static CheckInfo BARSCOUNT_CHECK(List<Value_Type> varList)
        {
            //该方法是专门用于barscount检查，类型单序列
            //参数：第一个参数值数值序列类型
            CheckInfo result = new CheckInfo();
            // Only a series is accepted, so [NUMERICVALUE] sets hasError.
            if (varList[0] == Value_Type.NUMERICSERIES)
            {
                result.type = Value_Type.NUMERICSERIES;
            }
            else
            {
                result.hasError = true;
            }
            return result;
        }
        public static CheckInfo IF_CHECK(List<Value_Type> varList)
        {
            //专门用于IF检查，类型单序列
            //透传即第一个参数值类型是数值包括数值序列，第二个三个参数表达式，
            //第二三个表达式有一个是序列类型，那么值即为序列类型
            CheckInfo result = new CheckInfo();
            // The type is built left to right: the condition sets it, then each branch replaces it
            // only when that branch is a series. [NUMERICVALUE, NUMERICVALUE, NUMERICSERIES] ends
            // as NUMERICSERIES, and three values end as NUMERICVALUE.
            if (varList[0] != Value_Type.NUMERICVALUE && varList[0] != Value_Type.NUMERICSERIES)
            {
                result.hasError = true;
            }
            else
            {
                result.type = varList[0];
            }
            if (varList[1] != Value_Type.NUMERICVALUE && varList[1] != Value_Type.NUMERICSERIES)
            {
                result.hasError = true;
            }
            else
            {
                result.type = varList[1] == Value_Type.NUMERICSERIES ? varList[1] : result.type;
            }
            if (varList[2] != Value_Type.NUMERICVALUE && varList[2] != Value_Type.NUMERICSERIES)
            {
                result.hasError = true;
            }
            else
            {
                result.type = varList[2] == Value_Type.NUMERICSERIES ? varList[2] : result.type;
            }
            return result;
        }
        public static CheckInfo CROSS_CHECK(List<Value_Type> varList)
        {
            //专门用于CROSS检查
            //参数类型都是数值类型或数值序列类型
            CheckInfo result = new CheckInfo();
            // Only validity is checked. Type is never assigned, so the result keeps the
            // constructor's type whatever the arguments are.
            if (varList[0] != Value_Type.NUMERICVALUE && varList[0] != Value_Type.NUMERICSERIES)
            {
                result.hasError = true;
            }
            if (varList[1] != Value_Type.NUMERICVALUE && varList[1] != Value_Type.NUMERICSERIES)
            {
                result.hasError = true;
            }
            return result;
        }
        public static CheckInfo LAST_CHECK(List<Value_Type> varList)
        {
            //专门用于last检查
            //LAST参数表达式1:数值类型或数值序列类型;                           
            //LAST参数表达式2:数值类型或数值序列类型;
            //LAST参数表达式3:数值类型或数值序列类型;
            CheckInfo result = new CheckInfo();
            // One non-numeric argument makes the whole conjunction false and sets hasError. Type
            // is left as the constructor set it.
            result.hasError = !((varList[0] == Value_Type.NUMERICVALUE || varList[0] == Value_Type.NUMERICSERIES) &&
                                (varList[1] == Value_Type.NUMERICVALUE || varList[1] == Value_Type.NUMERICSERIES) &&
                                (varList[2] == Value_Type.NUMERICVALUE || varList[2] == Value_Type.NUMERICSERIES));
            return result;
        }
        public static CheckInfo VALUEWHEN_CHECK(List<Value_Type> varList)
        {
            //专门用于ValueWhen检查
            //ValueWhen参数表达式1:必须为序列类型;                           
            //ValueWhen参数表达式2:必须为序列类型;
            CheckInfo result = new CheckInfo();
            // A single numeric value in either position fails, because both must be series.
            result.hasError = !(varList[0] == Value_Type.NUMERICSERIES && varList[1] == Value_Type.NUMERICSERIES);
            return result;
        }
        public static CheckInfo SUMBARS_CHECK(List<Value_Type> varList)
        {
            //专门用于SUMBARS检查
            //SUMBARS参数表达式1:必须为数值类型或数值序列类型;                           
            //SUMBARS参数表达式2:必须为数值类型或数值序列类型;
            CheckInfo result = new CheckInfo();
            result.hasError = !((varList[0] == Value_Type.NUMERICVALUE || varList[0] == Value_Type.NUMERICSERIES) &&
                                (varList[1] == Value_Type.NUMERICVALUE || varList[1] == Value_Type.NUMERICSERIES));
            return result;
        }
        public static CheckInfo SETVAL_CHECK(List<Value_Type> varList)
        {
            CheckInfo result = new CheckInfo();
            // Four entries are read, each of which must be a numeric value or numeric series.
            result.hasError = !((varList[0] == Value_Type.NUMERICVALUE || varList[0] == Value_Type.NUMERICSERIES) &&
                                (varList[1] == Value_Type.NUMERICVALUE || varList[1] == Value_Type.NUMERICSERIES) &&
                                (varList[2] == Value_Type.NUMERICVALUE || varList[2] == Value_Type.NUMERICSERIES) &&
                                (varList[3] == Value_Type.NUMERICVALUE || varList[3] == Value_Type.NUMERICSERIES));
            return result;
        }
        public static CheckInfo COLORRGB_CHECK(List<Value_Type> varList)
        {
            CheckInfo result = new CheckInfo();
            result.hasError = !((varList[0] == Value_Type.NUMERICVALUE || varList[0] == Value_Type.NUMERICSERIES) &&
                                (varList[1] == Value_Type.NUMERICVALUE || varList[1] == Value_Type.NUMERICSERIES) &&
                                (varList[2] == Value_Type.NUMERICVALUE || varList[2] == Value_Type.NUMERICSERIES));
            // The type is fixed to NUMERICVALUE even when an argument is a series.
            result.type = Value_Type.NUMERICVALUE;
            return result;
        }
        public static CheckInfo SINGLE_STR_CHECK(List<Value_Type> varList)
        {
            //单参数字符的检查以及返回值检查
            CheckInfo result = new CheckInfo();
            // In this and the string checks below, type is set even when hasError is true, so
            // callers must test hasError first.
            result.hasError = varList[0] != Value_Type.STRINGSERIES;
            result.type = Value_Type.STRINGSERIES;
            return result;
        }
        public static CheckInfo STR_TO_NUM_CHECK(List<Value_Type> varList)
        {
            //str->num只能是字符序列函数
            CheckInfo result = new CheckInfo();
            result.hasError = varList[0] != Value_Type.STRINGSERIES;
            result.type = Value_Type.NUMERICVALUE;
            return result;
        }
        public static CheckInfo NUM_TO_STR_CHECK(List<Value_Type> varList)
        {
            //num-》str只能是num值都不可以是num序列
            CheckInfo result = new CheckInfo();
            // A numeric series is rejected, and only a single NUMERICVALUE converts.
            result.hasError = varList[0] != Value_Type.NUMERICVALUE;
            result.type = Value_Type.STRINGSERIES;
            return result;
        }
        public static CheckInfo STRCMP_CHECK(List<Value_Type> varList)
        {
            //STRCMP检查
            //两个参数都必须是字符序列
            CheckInfo result = new CheckInfo();
            result.hasError = varList[0] != Value_Type.STRINGSERIES || varList[1] != Value_Type.STRINGSERIES;
            result.type = Value_Type.NUMERICVALUE;
            return result;
        }
        public static CheckInfo STRFIND_CHECK(List<Value_Type> varList)
        {
            //STRFIND检查
            //截取包括截取第一个参数必须序列字符串，第二个参数也是序列字符串，第三个参数必须为数值
            CheckInfo result = new CheckInfo();
            // The position must be a single NUMERICVALUE. A numeric series there is an error,
            // unlike in the numeric checks above.
            result.hasError = varList[0] != Value_Type.STRINGSERIES || varList[1] != Value_Type.STRINGSERIES || varList[2] != Value_Type.NUMERICVALUE;
            result.type = Value_Type.NUMERICVALUE;
            return result;
        }
        public static CheckInfo STRLEFT_CHECK(List<Value_Type> varList)
        {
            //STRLEFT检查
            CheckInfo result = new CheckInfo();
            // The count must be a single value, and the result is a string series.
            result.hasError = varList[0] != Value_Type.STRINGSERIES || varList[1] != Value_Type.NUMERICVALUE;
            result.type = Value_Type.STRINGSERIES;
            return result;
        }
        public static CheckInfo STRMID_CHECK(List<Value_Type> varList)
        {
            //STRMID检查
            CheckInfo result = new CheckInfo();
            // Both numeric arguments must be single values, and the result is a string series.
            result.hasError = varList[0] != Value_Type.STRINGSERIES ||  varList[1] != Value_Type.NUMERICVALUE || varList[2] != Value_Type.NUMERICVALUE;
            result.type = Value_Type.STRINGSERIES;
            return result;
        }
    }
}
