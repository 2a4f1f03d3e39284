namespace BRITEZA.IndexCenterCore
{
    using BRITEZA.IndexCenterCore.Common;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Reflection;

    public class AstVisitor : IAstVisitor
    {
        private bool calcForDrawing;
        private bool isbreak;
        private bool iscontinue;
        private IComplieUnit unit;

        public AstVisitor(IComplieUnit cUnit, bool b)
        {
            this.unit = cUnit;
            this.calcForDrawing = b;
        }

        /// <summary>
        /// Only scalar arguments are kept for another indicator's parameters. Series and strings
        /// are skipped, which shifts later values into earlier parameter positions.
        /// </summary>
        private List<float> AnalyseParasForInvokeString(Expression[] paramList)
        {
            if (paramList == null)
            {
                return null;
            }
            List<float> list = new List<float>();
            int length = paramList.Length;
            for (int i = 0; i < length; i++)
            {
                object obj2 = paramList[i].AcceptVisitor(this, 0);
                if (obj2 == null)
                {
                    return null;
                }
                Variables variables = (Variables) obj2;
                switch (variables.ValueType)
                {
                    case Value_Type.SINGLE:
                    {
                        float currentValue = variables.CurrentValue;
                        list.Add(currentValue);
                        break;
                    }
                }
            }
            return list;
        }

        private object[] AnalyseParas(MethodInfo method, Expression[] paramList)
        {
            if (paramList == null)
            {
                return null;
            }
            ParameterInfo[] parameters = method.GetParameters();
            if (parameters.Length == 0)
            {
                return null;
            }
            int length = parameters.Length;
            int num2 = paramList.Length;
            // The array is sized to the method's parameter count, not to the argument count.
            // Trailing slots stay null for the caller to fill, as the drawing element or the
            // defaults are. More arguments than parameters would overrun this array.
            object[] objArray = new object[length];
            for (int i = 0; i < num2; i++)
            {
                object obj2 = paramList[i].AcceptVisitor(this, 0);
                if (obj2 == null)
                {
                    return null;
                }
                Variables variables = (Variables) obj2;
                ParameterInfo info = parameters[i];
                Type parameterType = info.ParameterType;
                object obj3 = null;
                if (parameterType == typeof(float[]))
                {
                    Value_Type valueType = variables.ValueType;
                    switch (valueType)
                    {
                        case Value_Type.MULTIPLE:
                        {
                            float[] currentValues = variables.CurrentValues;
                            obj3 = currentValues;
                            break;
                        }
                        case Value_Type.SINGLE:
                        {
                            float[] singleArray2 = new float[1];
                            singleArray2[0] = variables.CurrentValue;
                            obj3 = singleArray2;
                            break;
                        }
                    }
                }
                else if (parameterType == typeof(float))
                {
                    Value_Type type2 = variables.ValueType;
                    switch (type2)
                    {
                        case Value_Type.MULTIPLE:
                        {
                            // A series passed where a scalar is expected contributes its last bar
                            // only. Length must be at least 1.
                            float currentValue = variables.CurrentValues[variables.Length - 1];
                            obj3 = currentValue;
                            break;
                        }
                        case Value_Type.SINGLE:
                        {
                            float num5 = variables.CurrentValue;
                            obj3 = num5;
                            break;
                        }
                    }
                }
                else if (parameterType == typeof(int))
                {
                    Value_Type type3 = variables.ValueType;
                    switch (type3)
                    {
                        case Value_Type.MULTIPLE:
                        {
                            int num8 = (int) variables.CurrentValues[variables.Length - 1];
                            obj3 = num8;
                            break;
                        }
                        case Value_Type.SINGLE:
                        {
                            int num7 = (int) variables.CurrentValue;
                            obj3 = num7;
                            break;
                        }
                    }
                }
                else if (parameterType == typeof(string))
                {
                    if (variables.ValueType == Value_Type.STRING)
                    {
                        obj3 = variables.CurrentStrValue;
                    }
                    // For DRAWICON, numeric arguments in a string slot are passed as int. This
                    // overrides the string set just above, so an icon may be given by number or by
                    // name.
                    if (method.Name == "DRAWICON")
                    {
                        Value_Type type4 = variables.ValueType;
                        switch (type4)
                        {
                            case Value_Type.MULTIPLE:
                            {
                                int num3 = (int) variables.CurrentValues[variables.Length - 1];
                                obj3 = num3;
                                break;
                            }
                            case Value_Type.SINGLE:
                            {
                                int num4 = (int) variables.CurrentValue;
                                obj3 = num4;
                                break;
                            }
                        }
                    }
                }
                else if ((parameterType == typeof(Color)) && (variables.ValueType == Value_Type.COLOR))
                {
                    Color c = Util.GetColorByString(variables.CurrentStrValue);
                    obj3 = c;
                }
                // An argument that cannot be converted to the declared parameter type aborts the
                // whole conversion, and the caller then skips the call.
                if (obj3 == null)
                {
                    return null;
                }
                objArray[i] = obj3;
            }
            return objArray;
        }

        /// <summary>
        /// Applies a binary operator, or unary NOT when left is null. The result reuses one
        /// operand's Variables object and overwrites its values instead of allocating a new one. A
        /// series with a scalar keeps the series operand. The final flag passed to CalcMToOne tells
        /// it that the scalar was on the left. Strings support only concatenation-style joining.
        /// Other type mixes yield null.
        /// </summary>
        private Variables Calc(Variables left, Variables right, TokenType type)
        {
            Variables variables = null;
            Value_Type valueType = (left == null) ? Value_Type.NONE : left.ValueType;
            if (left == null && type == TokenType.NOT)
            {
                variables = right;
                if (right != null)
                {
                    if (variables.ValueType == Value_Type.MULTIPLE)
                    {
                        float[] currentValues = variables.CurrentValues;
                        variables.CurrentValues = Util.CalcNotValue(currentValues);
                    }
                    else if (variables.ValueType == Value_Type.SINGLE)
                    {
                        // NOT rounds to 3 decimals first, so values such as 0.0004 count as zero
                        // and give 1.
                        float num2 = (float) Math.Round((double) variables.CurrentValue, 3, MidpointRounding.ToEven);
                        num2 = (num2 == 0f) ? 1f : 0f;
                        variables.CurrentValue = num2;
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            else
            {
                if ((left == null) || (right == null))
                {
                    return null;
                }
                Value_Type type3 = right.ValueType;
                if ((valueType == Value_Type.MULTIPLE) && (type3 == Value_Type.MULTIPLE))
                {
                    variables = left;
                    float[] numArray2 = left.CurrentValues;
                    float[] numArray = right.CurrentValues;
                    left.CurrentValues = Util.CalcMToM(numArray2, numArray, type);
                }
                else if ((valueType == Value_Type.MULTIPLE) && (type3 == Value_Type.SINGLE))
                {
                    variables = left;
                    float[] numArray3 = left.CurrentValues;
                    float num6 = right.CurrentValue;
                    variables.CurrentValues = Util.CalcMToOne(numArray3, num6, type, false);
                }
                else if ((valueType == Value_Type.SINGLE) && (type3 == Value_Type.MULTIPLE))
                {
                    variables = right;
                    float[] numArray4 = right.CurrentValues;
                    float num4 = left.CurrentValue;
                    variables.CurrentValues = Util.CalcMToOne(numArray4, num4, type, true);
                }
                else if ((valueType == Value_Type.SINGLE) && (type3 == Value_Type.SINGLE))
                {
                    variables = left;
                    variables.CurrentValue = Util.CalcSingleValue(left.CurrentValue, right.CurrentValue, type);
                }
                else
                {
                    if ((valueType != Value_Type.STRING) || (type3 != Value_Type.STRING))
                    {
                        return null;
                    }
                    variables = left;
                    variables.CurrentStrValue = left.CurrentStrValue + right.CurrentStrValue;
                }
            }
            return variables;
        }

        /// <summary>
        /// Realigns a series keyed by from_dates onto to_dates. Both arrays are walked in ascending
        /// order. Each target slot takes the value at the same date or, failing that, the first
        /// later source value. Target slots past the end of the source reuse the last value taken,
        /// or NaN if none was taken. For example, source dates {1,3,5} with values {a,b,c} against
        /// targets {2,3,6} give {b,b,b}: 2 takes the later date 3, 3 matches, and 6 runs past the
        /// end.
        /// </summary>
        private Variables changeVarValuesByDate(Variables var, long[] from_dates, long[] to_dates)
        {
            float[] numArray = new float[to_dates.Length];
            int num = 0;
            int index = 0;
            float num3 = float.NaN;
            while (num < to_dates.Length)
            {
                if (index >= from_dates.Length)
                {
                    numArray[num++] = num3;
                }
                else if (from_dates[index] < to_dates[num])
                {
                    index++;
                }
                else if (from_dates[index] == to_dates[num])
                {
                    numArray[num] = var.CurrentValues[index];
                    num3 = var.CurrentValues[index];
                    num++;
                }
                else
                {
                    num3 = var.CurrentValues[index];
                    numArray[num] = num3;
                    num++;
                }
            }
            var.CurrentValues = numArray;
            var.Length = numArray.Length;
            return var;
        }

        /// <summary>
        /// Converts a series computed in one time frame into another frame over the same begin and
        /// end dates, using the same date walk as changeVarValuesByDate. When both frames are
        /// equal, the input is returned unchanged with no date lookup.
        /// </summary>
        private Variables changetoAnotherDATA_TYPE(Variables var, DATA_TYPE from_type, DATA_TYPE to_type)
        {
            int num = (int) from_type;
            int num2 = (int) to_type;
            // A line that is absent or produced no data stays null, as in the same time frame.
            if ((num == num2) || (var == null))
            {
                return var;
            }
            // Both date arrays must cover the same stock and range as the one the values were
            // computed on, or the index walk reads values against the wrong bars.
            long[] from_dates = Globals.ifscript.GetDateArray(Functions.StockInfo, from_type, Functions.BeginDate, Functions.EndDate, Signal.useRealData);
            long[] to_dates = Globals.ifscript.GetDateArray(Functions.StockInfo, to_type, Functions.BeginDate, Functions.EndDate, Signal.useRealData);
            float[] numArray3 = new float[to_dates.Length];
            int index = 0;
            int num4 = 0;
            float num5 = float.NaN;
            while (index < to_dates.Length)
            {
                if (num4 >= from_dates.Length)
                {
                    numArray3[index++] = num5;
                }
                else if (from_dates[num4] < to_dates[index])
                {
                    num4++;
                }
                else if (from_dates[num4] == to_dates[index])
                {
                    numArray3[index] = var.CurrentValues[num4];
                    num5 = var.CurrentValues[num4];
                    index++;
                }
                else
                {
                    num5 = var.CurrentValues[num4];
                    numArray3[index] = num5;
                    index++;
                }
            }
            var.CurrentValues = numArray3;
            var.Length = numArray3.Length;
            return var;
        }

        private void extendVarValuesByDATA_TYPE(Variables var)
        {
            if (var.ValueType != Value_Type.MULTIPLE)
            {
                if (var.ValueType == Value_Type.SINGLE)
                {
                    var.ValueType = Value_Type.MULTIPLE;
                    // The length comes from the current DATACOUNT, which matches the bar count
                    // only while Functions describes the active stock and frame.
                    var.Length = (int) Functions.DATACOUNT();
                    var.CurrentValues = new float[var.Length];
                    for (int i = 0; i < var.Length; i++)
                    {
                        var.CurrentValues[i] = var.CurrentValue;
                    }
                }
            }
        }

        /// <summary>
        /// Outside data is requested on the current stock's date grid, so it lines up bar for bar.
        /// </summary>
        private Variables getDataFromOtherSource(string name)
        {
            if (!OtherIndexDataSource.ContainKey(name))
            {
                return null;
            }
            long[] dateArray = Globals.ifscript.GetDateArray(Functions.StockInfo, Functions.DataType, Functions.BeginDate, Functions.EndDate, Signal.useRealData);
            float[] indexData = OtherIndexDataSource.GetIndexData(name, dateArray);
            if (indexData == null)
            {
                return null;
            }
            Variables variables = new Variables();
            variables.CurrentValues = indexData;
            variables.Length = indexData.Length;
            variables.ValueType = Value_Type.MULTIPLE;
            return variables;
        }

        private Variables getOtherStockCodeData(string data, StockInfo s)
        {
            Variables variables = new Variables();
            variables.ValueType = Value_Type.MULTIPLE;
            long[] dateArray = Globals.ifscript.GetDateArray(Functions.StockInfo, Functions.DataType, Functions.BeginDate, Functions.EndDate, Signal.useRealData);
            variables.CurrentValues = Globals.ifscript.GetQuoteData(s, data, Functions.BonusType, Functions.DataType, Functions.BeginDate, Functions.EndDate, Signal.useRealData);
            long[] to_dates = Globals.ifscript.GetDateArray(s, Functions.DataType, Functions.BeginDate, Functions.EndDate, Signal.useRealData);
            // The from/to arguments look swapped against the parameter names, but they are passed
            // correctly. The other stock's own dates are the source, and the current stock's dates
            // are the target grid.
            variables = this.changeVarValuesByDate(variables, to_dates, dateArray);
            if (variables.CurrentValues != null)
            {
                return variables;
            }
            return null;
        }

        /// <summary>
        /// An unrecognised time frame name keeps the current frame.
        /// </summary>
        private DATA_TYPE getValueTypeByString(string line)
        {
            DATA_TYPE data_type = Functions.DataType;
            if (line == "MIN1")
            {
                data_type = DATA_TYPE.MIN;
            }
            else if (line == "MIN5")
            {
                data_type = DATA_TYPE.MIN5;
            }
            else if (line == "MIN15")
            {
                data_type = DATA_TYPE.MIN15;
            }
            else if (line == "MIN30")
            {
                data_type = DATA_TYPE.MIN30;
            }
            else if (line == "MIN60")
            {
                data_type = DATA_TYPE.MIN60;
            }
            else if (line == "DAY")
            {
                data_type = DATA_TYPE.DAY;
            }
            else if (line == "WEEK")
            {
                data_type = DATA_TYPE.WEEK;
            }
            else if (line == "MONTH")
            {
                data_type = DATA_TYPE.MONTH;
            }
            else if (line == "YEAR")
            {
                data_type = DATA_TYPE.YEAR;
            }
            return data_type;
        }

        /// <summary>
        /// Decodes a yyyymmdd integer. For example, 20240315 gives year 2024 = date/10000, month 3
        /// and day 15.
        /// </summary>
        private DateTime GetDateTimeByNum(int date)
        {
            int year = date / 0x2710;
            int num2 = (date - (year * 0x2710)) / 100;
            int day = (date - (year * 0x2710)) - (num2 * 100);
            return new DateTime(year, num2, day);
        }

        /// <summary>
        /// Assigns the evaluated right-hand side to a symbol. With an index, only one element is
        /// written (1-based, from 1 to Length). Without one, an array is filled with the value, and
        /// any other kind takes the value through RefValue.
        /// </summary>
        object IAstVisitor.Visit(AssignStatement assignStatement, int data)
        {
            IDXExpression identifier = assignStatement.IDXExpression;
            Expression expression = assignStatement.AssignExpression;
            // An Id other than -1 replaces the incoming id, so nested drawing calls pick the
            // painting element belonging to this statement.
            if (assignStatement.Id != -1)
            {
                data = assignStatement.Id;
            }
            object obj2 = expression.AcceptVisitor(this, data);
            string iDX = identifier.IDX;
            if (obj2 == null)
            {
                return null;
            }
            Variables variables = obj2 as Variables;
            Variables variables2 = unit.SymTable[iDX];
            if ((identifier.TimeOffset != null) && (identifier.TimeOffset != Expression.Null))
            {
                // An index outside 1..Length is ignored without error, and nothing is written.
                Variables variables3 = (Variables) identifier.TimeOffset.AcceptVisitor(this, data);
                int index = (int) variables3.CurrentValue;
                if ((index <= variables2.Length) && (index > 0))
                {
                    if ((variables2.ValueType == Value_Type.ARRAY) || (variables2.ValueType == Value_Type.MULTIPLE))
                    {
                        variables2.CurrentValues[index - 1] = variables.CurrentValue;
                    }
                    else if (variables2.ValueType == Value_Type.STRARRAY)
                    {
                        variables2.CurrentStrValues[index - 1] = variables.CurrentStrValue;
                    }
                }
                return null;
            }
            // Assigning to a whole declared array broadcasts one scalar into every slot rather
            // than replacing the array.
            switch (variables2.ValueType)
            {
                case Value_Type.ARRAY:
                {
                    float[] currentValues = variables2.CurrentValues;
                    for (int i = 0; i < variables2.Length; i++)
                    {
                        currentValues[i] = variables.CurrentValue;
                    }
                    return null;
                }
                case Value_Type.STRARRAY:
                {
                    string[] currentStrValues = variables2.CurrentStrValues;
                    for (int j = 0; j < variables2.Length; j++)
                    {
                        currentStrValues[j] = variables.CurrentStrValue;
                    }
                    return null;
                }
            }
            variables2.RefValue(variables);
            return null;
        }

        object IAstVisitor.Visit(BreakStatement breakStatement, int data)
        {
            this.isbreak = true;
            return null;
        }

        object IAstVisitor.Visit(ColorExpression colorExpression, int data)
        {
            Variables variables = new Variables();
            variables.ValueType = Value_Type.COLOR;
            variables.CurrentStrValue = colorExpression.ColorExp;
            return variables;
        }

        object IAstVisitor.Visit(ConstExpression constExpression, int data)
        {
            Variables variables = new Variables();
            ConstValue @const = constExpression.Const;
            if (!float.IsNaN(@const.num))
            {
                variables.ValueType = Value_Type.SINGLE;
                variables.CurrentValue = @const.num;
                return variables;
            }
            variables.ValueType = Value_Type.STRING;
            variables.CurrentStrValue = @const.val;
            return variables;
        }

        object IAstVisitor.Visit(ContinueStatement continueStatement, int data)
        {
            this.iscontinue = true;
            return null;
        }

        /// <summary>
        /// Declares arrays. The length and the fill value are evaluated per name. If either fails,
        /// the array is reset to empty. A negative length throws when the array is allocated.
        /// </summary>
        object IAstVisitor.Visit(DeclareStatement declareStatement, int data)
        {
            if ((declareStatement.varNames == null) || (declareStatement.varNames.Count == 0))
            {
                return null;
            }
            for (int i = 0; i < declareStatement.varNames.Count; i++)
            {
                string key = (string) declareStatement.varNames[i];
                Variables variables = unit.SymTable[key];
                object obj2 = declareStatement.varLengths[i].AcceptVisitor(this, data);
                object obj3 = declareStatement.varValues[i].AcceptVisitor(this, data);
                Variables variables2 = obj3 as Variables;
                Variables variables3 = obj2 as Variables;
                // A scalar has no length and starts again from its declared value.
                if (declareStatement.varLengths[i].IsNull && (variables2 != null))
                {
                    variables.RefValue(variables2);
                    continue;
                }
                if (((obj2 == null) || (obj3 == null)) || ((variables3 == null) || (variables2 == null)))
                {
                    variables.Length = 0;
                    variables.CurrentStrValues = null;
                    variables.CurrentValues = null;
                }
                else
                {
                    switch (variables.ValueType)
                    {
                        case Value_Type.ARRAY:
                        {
                            variables.Length = (int) variables3.CurrentValue;
                            float currentValue = variables2.CurrentValue;
                            variables.CurrentValues = new float[variables.Length];
                            for (int j = 0; j < variables.Length; j++)
                            {
                                variables.CurrentValues[j] = currentValue;
                            }
                            break;
                        }
                        case Value_Type.STRARRAY:
                        {
                            variables.Length = (int) variables3.CurrentValue;
                            string str2 = variables2.CurrentStrValue;
                            variables.CurrentStrValues = new string[variables.Length];
                            for (int k = 0; k < variables.Length; k++)
                            {
                                variables.CurrentStrValues[k] = str2;
                            }
                            break;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Drawing calls run only when this visitor was built for drawing. Otherwise they are
        /// skipped, so indicators evaluated as data sources (see traverseOtherNode) produce no
        /// painting. Non-drawing results go to output line Id-1, so Id is 1-based here.
        /// </summary>
        object IAstVisitor.Visit(ExpressionStatement expressionStatement, int data)
        {
            bool flag = false;
            Dictionary<string, FUNC_DEF> functionsDefList = Globals.FunctionsDefList;
            if (expressionStatement.SingleExpression is FunExpression)
            {
                FunExpression singleExpression = (FunExpression) expressionStatement.SingleExpression;
                if (functionsDefList.ContainsKey(singleExpression.FUN) && (functionsDefList[singleExpression.FUN].FunctionType == FUN_TYPE.IS_Drawing))
                {
                    flag = true;
                }
            }
            if (flag && !this.calcForDrawing)
            {
                return null;
            }
            int num = expressionStatement.Id;
            object obj2 = expressionStatement.SingleExpression.AcceptVisitor(this, num);
            if (!flag && (obj2 != null))
            {
                Variables variables = (Variables) obj2;
                // Assumes expressionStatement.Id is at least 1 and within OutputList. An Id of 0
                // would index -1.
                OutputLines lines = this.unit.OutputList[num - 1];
                lines.RefValue(variables);
            }
            return null;
        }

        /// <summary>
        /// Loop bounds are re-evaluated after each pass, so the body can move the end value. Both
        /// bounds are inclusive, and the step is 1 up or down. For example, from 1 to 4 with
        /// Increase runs for 1, 2, 3 and 4.
        /// </summary>
        object IAstVisitor.Visit(ForStatement forStatement, int data)
        {
            INode node = forStatement.LoopStatement;
            object obj2 = forStatement.PreValue.AcceptVisitor(this, data);
            object obj3 = forStatement.PostValue.AcceptVisitor(this, data);
            if ((obj2 != null) && (obj3 != null))
            {
                Variables variables = (Variables) obj2;
                Variables variables2 = (Variables) obj3;
                float currentValue = variables.CurrentValue;
                float num2 = variables2.CurrentValue;
                if (forStatement.Increase)
                {
                    // Float stepping is exact only while values stay within float integer
                    // precision.
                    for (float f3 = currentValue; f3 <= num2; f3 += 1f)
                    {
                        this.unit.SymTable[forStatement.LoopVar].CurrentValue = f3;
                        for (INode node2 = node; (node2 != Statement.Null) && (node2 != null); node2 = node2.Sibling)
                        {
                            node2.AcceptVisitor(this, data);
                            // break clears the flag and leaves the whole loop. continue clears it
                            // and skips the remaining sibling statements for this pass.
                            if (this.isbreak)
                            {
                                this.isbreak = false;
                                return null;
                            }
                            if (this.iscontinue)
                            {
                                this.iscontinue = false;
                                break;
                            }
                        }
                        obj3 = forStatement.PostValue.AcceptVisitor(this, data);
                        variables2 = (Variables) obj3;
                        // If the end expression stops evaluating, the loop stops instead of
                        // running on with the old bound.
                        if (variables2 == null)
                        {
                            break;
                        }
                        num2 = variables2.CurrentValue;
                    }
                }
                else
                {
                    for (float f4 = currentValue; f4 >= num2; f4 -= 1f)
                    {
                        this.unit.SymTable[forStatement.LoopVar].CurrentValue = f4;
                        for (INode node3 = node; (node3 != Statement.Null) && (node3 != null); node3 = node3.Sibling)
                        {
                            node3.AcceptVisitor(this, data);
                            if (this.isbreak)
                            {
                                this.isbreak = false;
                                return null;
                            }
                            if (this.iscontinue)
                            {
                                this.iscontinue = false;
                                break;
                            }
                        }
                        obj3 = forStatement.PostValue.AcceptVisitor(this, data);
                        variables2 = (Variables) obj3;
                        if (variables2 == null)
                        {
                            break;
                        }
                        num2 = variables2.CurrentValue;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Calls a built-in through its fast handler. Any exception during argument conversion or
        /// the call makes the expression evaluate to null, not throw.
        /// </summary>
        object IAstVisitor.Visit(FunExpression funExpression, int data)
        {
            Expression[] paramList = funExpression.ParamList;
            FUNC_DEF func_def = Globals.FunctionsDefList[funExpression.FUN];
            string key = func_def.FunctionNames[0];
            MethodInfo info = Globals.FunctionList[key];
            FastInvokeHandler handler = Globals.FunctionExeDic[key];
            Type returnType = info.ReturnType;
            object obj3 = null;
            try
            {
                object[] parameters = this.AnalyseParas(info, paramList);
                int length = (parameters == null) ? 0 : parameters.Length;
                int num2 = (paramList == null) ? 0 : paramList.Length;
                // With no converted arguments, the call goes ahead only when the formula also
                // passed none. This rejects calls whose arguments failed to convert.
                if (length == 0)
                {
                    if (num2 != length)
                    {
                        return null;
                    }
                }
                else
                {
                    // A self-defined function called with one argument gets -1 in its second and
                    // third parameter slots. This assumes the method declares at least three
                    // parameters.
                    if ((func_def.FunctionType == FUN_TYPE.IS_Self_Define_Function) && (num2 == 1))
                    {
                        parameters[1] = -1;
                        parameters[2] = -1;
                        num2 = 3;
                    }
                    // Drawing functions receive this statement's painting element as their last
                    // parameter. data is the 1-based statement id, so the lookup uses data-1.
                    if (func_def.FunctionType == FUN_TYPE.IS_Drawing)
                    {
                        int num3 = data - 1;
                        parameters[length - 1] = this.unit.PaintingElements[num3];
                        // For DRAWICON, the third argument becomes a key. A number n becomes
                        // "DEF"+n, and a string s becomes "CUSTOM"+s.
                        if (func_def.FunctionNames[0] == "DRAWICON")
                        {
                            object obj4 = parameters[2];
                            string str = "";
                            Type type = obj4.GetType();
                            if (type == typeof(int))
                            {
                                int num4 = (int) obj4;
                                str = "DEF" + num4.ToString();
                            }
                            else if (type == typeof(string))
                            {
                                string str2 = obj4 as string;
                                str = "CUSTOM" + str2;
                            }
                            parameters[2] = str;
                        }
                    }
                }
                obj3 = handler(null, parameters);
            }
            catch
            {
                return null;
            }
            if (obj3 != null)
            {
                Variables target = new Variables();
                // A float[] result is narrowed to its first element when the expression is typed
                // SINGLE. Any other ExpValueType leaves target with its default type.
                if (returnType == typeof(float[]))
                {
                    float[] numArray2 = (float[]) obj3;
                    switch (funExpression.ExpValueType)
                    {
                        case Value_Type.SINGLE:
                            target.CurrentValue = numArray2[0];
                            target.ValueType = Value_Type.SINGLE;
                            break;

                        case Value_Type.MULTIPLE:
                            target.CurrentValues = numArray2;
                            target.ValueType = Value_Type.MULTIPLE;
                            target.Length = numArray2.Length;
                            break;
                    }
                    return target;
                }
                if (returnType == typeof(float))
                {
                    float num6 = (float) obj3;
                    target.CurrentValue = num6;
                    target.ValueType = Value_Type.SINGLE;
                }
                else if (returnType == typeof(string))
                {
                    string strValue = (string) obj3;
                    target.CurrentStrValue = strValue;
                    target.ValueType = Value_Type.STRING;
                }
                return target;
            }
            return null;
        }

        /// <summary>
        /// Reads a symbol. An index gives one 1-based element as a scalar or string, and an
        /// out-of-range index gives null. Without an index, a copy is returned, so Calc can change
        /// it without touching the symbol table.
        /// </summary>
        object IAstVisitor.Visit(IDXExpression idxExpression, int data)
        {
            string iDX = idxExpression.IDX;
            Variables target = null;
            Expression timeOffset = idxExpression.TimeOffset;
            if ((timeOffset != null) && (timeOffset != Expression.Null))
            {
                Variables variables2 = (Variables) timeOffset.AcceptVisitor(this, data);
                int index = (int) variables2.CurrentValue;
                Variables variables3 = unit.SymTable[iDX];
                if ((index > variables3.Length) || (index <= 0))
                {
                    return null;
                }
                switch (variables3.ValueType)
                {
                    case Value_Type.ARRAY:
                    case Value_Type.MULTIPLE:
                    {
                        target = new Variables();
                        target.CurrentValue = variables3.CurrentValues[index - 1];
                        target.ValueType = Value_Type.SINGLE;
                        break;
                    }
                    case Value_Type.STRARRAY:
                    {
                        target = new Variables();
                        target.CurrentStrValue = variables3.CurrentStrValues[index - 1];
                        target.ValueType = Value_Type.STRING;
                        break;
                    }
                }
            }
            else
            {
                Variables variables4 = unit.SymTable[iDX];
                target = new Variables();
                target.CopyValue(variables4);
            }
            return target;
        }

        /// <summary>
        /// A condition is true only when its value is greater than 0. Negative values take the else
        /// branch. A null condition runs neither branch. break and continue are left set for the
        /// enclosing loop to consume.
        /// </summary>
        object IAstVisitor.Visit(IfElseStatement ifStatement, int data)
        {
            object obj2 = ifStatement.Condition.AcceptVisitor(this, data);
            if (obj2 != null)
            {
                Variables variables = (Variables) obj2;
                if (variables.CurrentValue > 0f)
                {
                    for (INode node = ifStatement.TrueStatement; (node != Statement.Null) && (node != null); node = node.Sibling)
                    {
                        node.AcceptVisitor(this, data);
                        if (this.isbreak || this.iscontinue)
                        {
                            return null;
                        }
                    }
                    return null;
                }
                for (INode node2 = ifStatement.FalseStatement; (node2 != Statement.Null) && (node2 != null); node2 = node2.Sibling)
                {
                    node2.AcceptVisitor(this, data);
                    if (this.isbreak || this.iscontinue)
                    {
                        return null;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The token is split on '#', '$' and '.'. Empty pieces are dropped, so piece positions
        /// depend on the token shape given by InvokeType.
        /// </summary>
        object IAstVisitor.Visit(InvokeStringExpression invokeStringExp, int data)
        {
            string invokeToken = invokeStringExp.InvokeToken;
            char[] separator = new char[] { '#', '$', '.' };
            string[] strArray = invokeToken.Split(separator, StringSplitOptions.RemoveEmptyEntries);
            string name = "";
            string str2 = "";
            switch (invokeStringExp.InvokeType)
            {
                case InvokeStringType.WITHDOT:
                    name = strArray[0];
                    str2 = strArray[1];
                    return this.traverseOtherNode(name, str2, invokeStringExp);

                case InvokeStringType.WITHDOT_AND_POUND:
                {
                    name = strArray[0];
                    str2 = strArray[2];
                    DATA_TYPE dATA_TYPE = DATA_TYPE.DAY;
                    dATA_TYPE = this.getValueTypeByString(str2);
                    str2 = strArray[1];
                    // The current time frame is swapped for the requested one while the other
                    // indicator runs, then restored, and the result is converted back onto the
                    // current frame's dates. The restore must come before the conversion, since
                    // the conversion reads Functions state.
                    DATA_TYPE dataType = Functions.DataType;
                    Functions.DataType = dATA_TYPE;
                    Variables variables = this.traverseOtherNode(name, str2, invokeStringExp);
                    Functions.DataType = dataType;
                    variables = this.changetoAnotherDATA_TYPE(variables, dATA_TYPE, dataType);
                    return variables;
                }
                case InvokeStringType.WITHDOLLAR:
                {
                    name = strArray[0];
                    str2 = strArray[1];
                    StockInfo s = new StockInfo();
                    // An "SZ" or "SH" prefix picks the market and is stripped from the code. Any
                    // other name is used as the code with the default market.
                    if (name.StartsWith("SZ"))
                    {
                        s.MarketType = MarketType.SZ;
                        s.StockCode = name.Substring(2);
                    }
                    else if (name.StartsWith("SH"))
                    {
                        s.MarketType = MarketType.SH;
                        s.StockCode = name.Substring(2);
                    }
                    else
                    {
                        s.StockCode = name;
                    }
                    return this.getOtherStockCodeData(str2.ToLower(), s);
                }
                case InvokeStringType.WITHNOTHING:
                    name = strArray[0];
                    // A bare name that is not a known indicator is looked up in the outside data
                    // sources. A known indicator yields its first output line.
                    if (!Globals.Global_SymTable.ContainsKey(name))
                    {
                        return this.getDataFromOtherSource(name);
                    }
                    str2 = Globals.Global_SymTable[name].OutputList[0].Name;
                    return this.traverseOtherNode(name, str2, invokeStringExp);

                case InvokeStringType.WITHPOUND:
                {
                    name = strArray[0];
                    DATA_TYPE valueTypeByString = DATA_TYPE.DAY;
                    valueTypeByString = this.getValueTypeByString(strArray[1]);
                    str2 = Globals.Global_SymTable[name].OutputList[0].Name;
                    DATA_TYPE tYPE2 = Functions.DataType;
                    Functions.DataType = valueTypeByString;
                    Variables variables2 = this.traverseOtherNode(name, str2, invokeStringExp);
                    Functions.DataType = tYPE2;
                    variables2 = this.changetoAnotherDATA_TYPE(variables2, valueTypeByString, tYPE2);
                    return variables2;
                }
            }
            return null;
        }

        object IAstVisitor.Visit(OpExpression opExpression, int data)
        {
            Expression left = opExpression.Left;
            Expression right = opExpression.Right;
            object obj2 = (left == null) ? null : left.AcceptVisitor(this, data);
            object obj3 = (right == null) ? null : right.AcceptVisitor(this, data);
            Variables variables = null;
            try
            {
                variables = this.Calc(obj2 as Variables, obj3 as Variables, opExpression.OpType);
            }
            catch
            {
                variables = null;
            }
            return variables;
        }

        /// <summary>
        /// A result that cannot be evaluated clears the output symbol instead of leaving values
        /// from an earlier run.
        /// </summary>
        object IAstVisitor.Visit(OutputStatement outputStatement, int data)
        {
            if (outputStatement.Id != -1)
            {
                data = outputStatement.Id;
            }
            object obj2 = outputStatement.AssignExpression.AcceptVisitor(this, data);
            string outputToken = outputStatement.OutputToken;
            if (obj2 != null)
            {
                Variables variables = (Variables) obj2;
                Variables variables2 = unit.SymTable[outputToken];
                variables2.RefValue(variables);
            }
            else
            {
                unit.SymTable[outputToken].Clear();
            }
            return null;
        }

        object IAstVisitor.Visit(ParaExpression paraExpression, int data)
        {
            return null;
        }

        object IAstVisitor.Visit(VarExpression varExpression, int data)
        {
            return null;
        }

        /// <summary>
        /// The condition is checked before the first pass. Like IF, a loop runs only while the
        /// value is greater than 0. A null condition ends it.
        /// </summary>
        object IAstVisitor.Visit(WhileDoStatement whiledoStatement, int data)
        {
            bool flag = false;
            Variables variables = (Variables) whiledoStatement.Condition.AcceptVisitor(this, data);
            if (variables != null)
            {
                flag = variables.CurrentValue > 0f;
            }
            while (flag)
            {
                for (INode node = whiledoStatement.LoopStatement; (node != Statement.Null) && (node != null); node = node.Sibling)
                {
                    node.AcceptVisitor(this, data);
                    if (this.isbreak)
                    {
                        this.isbreak = false;
                        return null;
                    }
                    if (this.iscontinue)
                    {
                        this.iscontinue = false;
                        break;
                    }
                }
                variables = (Variables) whiledoStatement.Condition.AcceptVisitor(this, data);
                if (variables == null)
                {
                    break;
                }
                flag = variables.CurrentValue > 0f;
            }
            return null;
        }

        /// <summary>
        /// Runs another indicator on a fresh, non-drawing visitor and returns one named output
        /// line. Supplied numbers override its parameters in order. A value outside
        /// MinValue..MaxValue, or a missing one, falls back to the default. A failed argument
        /// evaluation resets all of them to defaults.
        /// </summary>
        private Variables traverseOtherNode(string name, string line, InvokeStringExpression invokeStringExp)
        {
            IComplieUnit unit = Globals.Global_SymTable[name];
            INode treeNode = unit.TreeNode;
            IAstVisitor visitor = new AstVisitor(unit, false);
            Expression[] paramList = invokeStringExp.ParamList;
            List<float> paras = this.AnalyseParasForInvokeString(paramList);
            if (paras == null)
            {
                List<Parameters> parasList = Globals.Global_SymTable[name].ParasList;
                for (int i = 0; i < parasList.Count; i++)
                {
                    Parameters parameters = parasList[i];
                    parameters.CurrentValue = parameters.DefaultValue;
                }
            }
            else
            {
                List<Parameters> list3 = Globals.Global_SymTable[name].ParasList;
                for (int j = 0; j < list3.Count; j++)
                {
                    Parameters parameters2 = list3[j];
                    if (j >= paras.Count)
                    {
                        parameters2.CurrentValue = parameters2.DefaultValue;
                    }
                    else
                    {
                        float f = paras[j];
                        parameters2.CurrentValue = ((f >= parameters2.MinValue) && (f <= parameters2.MaxValue)) ? f : parameters2.DefaultValue;
                    }
                }
            }
            while ((treeNode != null) && (treeNode != Statement.Null))
            {
                treeNode.AcceptVisitor(visitor, 0);
                treeNode = treeNode.Sibling;
            }
            Variables target = null;
            foreach (OutputLines lines2 in Globals.Global_SymTable[name].OutputList)
            {
                if (lines2.Name == line)
                {
                    // A series line that produced nothing is skipped. If several lines share the
                    // name, the last one with data wins.
                    if ((lines2.ValueType == Value_Type.MULTIPLE) && (lines2.CurrentValues == null))
                    {
                        continue;
                    }
                    target = new Variables();
                    target.CurrentValues = lines2.CurrentValues;
                    target.CurrentValue = lines2.CurrentValue;
                    target.ValueType = lines2.ValueType;
                    target.Length = lines2.Length;
                    // A scalar output is widened to a constant series of DATACOUNT bars, so
                    // callers always get a series.
                    this.extendVarValuesByDATA_TYPE(target);
                }
                // Every output line is cleared after reading, so the next call on this shared unit
                // starts empty. target keeps only a reference to the arrays that were taken.
                lines2.Clear();
            }
            return target;
        }
    }
}
