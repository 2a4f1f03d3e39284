/*
 * Evaluates a parsed formula tree in which each Visit method handles one node kind. Expressions
 * return a Variables result holding a single value, a series, a string or a color, or null when
 * evaluation fails. Statements always return null and instead write into the compile unit's symbol
 * table and output list. Break and continue work through two flags: the node sets a flag, if-else
 * passes it upward, and the enclosing for or while clears it. Function calls are dispatched by
 * name through global lookup tables, with arguments converted to the reflected parameter types. A
 * reference to another formula runs a fresh visitor over that formula's tree, sometimes under a
 * temporarily swapped global period, and then lines the result up with the current bars.
 */
namespace BRITEZA.IndexCenterCore
{
    using BRITEZA.IndexCenterCore.Common;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Reflection;

    public class AstVisitor : IAstVisitor
    {
        /// <summary>
        /// When false, a statement that calls a drawing function is skipped entirely. Nested
        /// visitors created in traverseOtherNode always pass false, so a referenced formula never
        /// draws.
        /// </summary>
        private bool calcForDrawing;
        /// <summary>
        /// Set by a break node and left set until a for or while visitor checks it after a body
        /// node and clears it. Visit(IfElseStatement) returns as soon as this flag is set, so the
        /// flag travels out of nested ifs to the loop.
        /// </summary>
        private bool isbreak;
        /// <summary>
        /// Set by a continue node. The enclosing loop clears it, skips the rest of the body, and
        /// then re-evaluates its bound or condition.
        /// </summary>
        private bool iscontinue;
        /// <summary>
        /// Compile unit whose SymTable, OutputList and PaintingElements this visitor reads and
        /// writes.
        /// </summary>
        private IComplieUnit unit;

        public AstVisitor(IComplieUnit cUnit, bool drawing)
        {
            this.unit = cUnit;
            this.calcForDrawing = drawing;
        }

        /// <summary>
        /// Evaluates the arguments of a reference to another formula and keeps only the SINGLE
        /// results. Values of any other type are dropped, so list positions count numeric arguments
        /// only. Returns null if there is no list or if any argument evaluates to null.
        /// traverseOtherNode then resets every parameter to its default.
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
                Variables variables = (Variables) paramList[i].AcceptVisitor(this, 0);
                if (variables == null)
                {
                    return null;
                }
                switch (variables.ValueType)
                {
                    case Value_Type.SINGLE:
                    {
                        list.Add(variables.CurrentValue);
                        break;
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Builds the reflection argument array by converting each evaluated argument to the
        /// declared parameter type. A float[] parameter gets the whole series, or a one-element
        /// array for a scalar. A float or int parameter takes the scalar, or the last element of a
        /// series. A string parameter takes a string value, and a Color parameter parses a color
        /// value. The array has one slot per declared parameter, so trailing slots stay null and
        /// Visit(FunExpression) can fill them later.
        /// </summary>
        private object[] AnalyseParas(MethodInfo method, Expression[] paramList)
        {
            if (paramList == null)
            {
                return null;
            }
            ParameterInfo[] parameters = method.GetParameters();
            // A method without parameters yields null even when arguments were supplied. The
            // caller treats null as length 0 and rejects the call by comparing it with the
            // argument count.
            if (parameters.Length == 0)
            {
                return null;
            }
            int length = parameters.Length;
            int argCount = paramList.Length;
            object[] args = new object[length];
            // The loop runs over the supplied arguments, not the declared parameters. With more
            // arguments than parameters, parameters[i] throws, and the catch in
            // Visit(FunExpression) turns that into a null result.
            for (int i = 0; i < argCount; i++)
            {
                Variables variables = (Variables) paramList[i].AcceptVisitor(this, 0);
                if (variables == null)
                {
                    return null;
                }
                Type parameterType = parameters[i].ParameterType;
                object arg = null;
                if (parameterType == typeof(float[]))
                {
                    switch (variables.ValueType)
                    {
                        case Value_Type.MULTIPLE:
                        {
                            arg = variables.CurrentValues;
                            break;
                        }
                        case Value_Type.SINGLE:
                        {
                            arg = new float[] { variables.CurrentValue };
                            break;
                        }
                    }
                }
                else if (parameterType == typeof(float))
                {
                    switch (variables.ValueType)
                    {
                        case Value_Type.MULTIPLE:
                        {
                            // A series passed to a float parameter collapses to its last element,
                            // so values {1, 2, 5} pass 5.
                            arg = variables.CurrentValues[variables.Length - 1];
                            break;
                        }
                        case Value_Type.SINGLE:
                        {
                            arg = variables.CurrentValue;
                            break;
                        }
                    }
                }
                else if (parameterType == typeof(int))
                {
                    switch (variables.ValueType)
                    {
                        case Value_Type.MULTIPLE:
                        {
                            // The cast truncates toward zero, so 2.7 becomes 2 and -2.7 becomes
                            // -2.
                            arg = (int) variables.CurrentValues[variables.Length - 1];
                            break;
                        }
                        case Value_Type.SINGLE:
                        {
                            arg = (int) variables.CurrentValue;
                            break;
                        }
                    }
                }
                else if (parameterType == typeof(string))
                {
                    if (variables.ValueType == Value_Type.STRING)
                    {
                        arg = variables.CurrentStrValue;
                    }
                    // For DRAWICON, a string parameter also accepts a number, boxed as int.
                    // Visit(FunExpression) later turns an int into "DEF" plus the number and a
                    // string into "CUSTOM" plus the text. A STRING value keeps the text set just
                    // above, because this switch has no STRING case.
                    if (method.Name == "DRAWICON")
                    {
                        switch (variables.ValueType)
                        {
                            case Value_Type.MULTIPLE:
                            {
                                arg = (int) variables.CurrentValues[variables.Length - 1];
                                break;
                            }
                            case Value_Type.SINGLE:
                            {
                                arg = (int) variables.CurrentValue;
                                break;
                            }
                        }
                    }
                }
                else if ((parameterType == typeof(Color)) && (variables.ValueType == Value_Type.COLOR))
                {
                    // A Color parameter accepts only a COLOR value. Any other value leaves arg
                    // null and the whole conversion fails.
                    arg = Util.GetColorByString(variables.CurrentStrValue);
                }
                // Any argument with no matching conversion, such as a string passed to a float
                // parameter, leaves arg null. One such argument makes the whole argument array
                // null.
                if (arg == null)
                {
                    return null;
                }
                args[i] = arg;
            }
            return args;
        }

        /// <summary>
        /// Applies the operator to two evaluated operands, or applies unary NOT when there is no
        /// left operand. The result is one of the operand objects, changed in place, not a new
        /// object. Series with series goes to CalcMToM, series with scalar to CalcMToOne, and
        /// scalar with scalar to CalcSingleValue. Two strings are concatenated whatever the
        /// operator is, and any other type pair gives null.
        /// </summary>
        private Variables Calc(Variables left, Variables right, TokenType type)
        {
            Variables variables = null;
            Value_Type leftType = (left == null) ? Value_Type.NONE : left.ValueType;
            // On the NOT path with no right operand, variables stays null, so the result is null.
            if (left == null && type == TokenType.NOT)
            {
                variables = right;
                if (right != null)
                {
                    if (variables.ValueType == Value_Type.MULTIPLE)
                    {
                        variables.CurrentValues = Util.CalcNotValue(variables.CurrentValues);
                    }
                    else if (variables.ValueType == Value_Type.SINGLE)
                    {
                        // The value is rounded to three decimals before the test. So 0.0004 counts
                        // as zero and gives 1, while 0.0006 rounds to 0.001 and gives 0.
                        float rounded = (float) Math.Round(variables.CurrentValue, 3, MidpointRounding.ToEven);
                        variables.CurrentValue = (rounded == 0f) ? 1f : 0f;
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
                Value_Type rightType = right.ValueType;
                if ((leftType == Value_Type.MULTIPLE) && (rightType == Value_Type.MULTIPLE))
                {
                    variables = left;
                    left.CurrentValues = Util.CalcMToM(left.CurrentValues, right.CurrentValues, type);
                }
                else if ((leftType == Value_Type.MULTIPLE) && (rightType == Value_Type.SINGLE))
                {
                    variables = left;
                    variables.CurrentValues = Util.CalcMToOne(left.CurrentValues, right.CurrentValue, type, false);
                }
                else if ((leftType == Value_Type.SINGLE) && (rightType == Value_Type.MULTIPLE))
                {
                    // The true flag tells CalcMToOne that the scalar was the left operand, so it
                    // can keep operand order even though the series object carries the result.
                    variables = right;
                    variables.CurrentValues = Util.CalcMToOne(right.CurrentValues, left.CurrentValue, type, true);
                }
                else if ((leftType == Value_Type.SINGLE) && (rightType == Value_Type.SINGLE))
                {
                    variables = left;
                    variables.CurrentValue = Util.CalcSingleValue(left.CurrentValue, right.CurrentValue, type);
                }
                else
                {
                    // Only a STRING plus STRING pair reaches the concatenation below; a COLOR or
                    // array operand ends here with null.
                    if ((leftType != Value_Type.STRING) || (rightType != Value_Type.STRING))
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
        /// Resamples var's series from from_dates onto to_dates with a two-pointer merge over both
        /// ascending date arrays. For each target date, earlier source dates are skipped. An exact
        /// match takes that value, and a later source date lends its value. Once the source runs
        /// out, the last value taken is repeated, or NaN if none was taken. The var object is
        /// changed and returned.
        /// </summary>
        private Variables changeVarValuesByDate(Variables var, long[] from_dates, long[] to_dates)
        {
            // Example: from {1, 3, 5} with values {a, b, c} onto to {2, 3, 6}. Date 2 skips 1 and
            // takes b from 3. Date 3 matches b. Date 6 skips 3 and 5, runs out of source, and
            // repeats b, giving {b, b, b}.
            float[] values = new float[to_dates.Length];
            int toIndex = 0;
            int fromIndex = 0;
            float last = float.NaN;
            while (toIndex < to_dates.Length)
            {
                if (fromIndex >= from_dates.Length)
                {
                    values[toIndex++] = last;
                }
                else if (from_dates[fromIndex] < to_dates[toIndex])
                {
                    fromIndex++;
                }
                else if (from_dates[fromIndex] == to_dates[toIndex])
                {
                    values[toIndex] = var.CurrentValues[fromIndex];
                    last = var.CurrentValues[fromIndex];
                    toIndex++;
                }
                else
                {
                    last = var.CurrentValues[fromIndex];
                    values[toIndex] = last;
                    toIndex++;
                }
            }
            var.CurrentValues = values;
            var.Length = values.Length;
            return var;
        }

        private Variables changetoAnotherDATA_TYPE(Variables var, DATA_TYPE from_type, DATA_TYPE to_type)
        {
            // A line that is absent or produced no data stays null, as in the same time frame.
            if ((from_type == to_type) || (var == null))
            {
                return var;
            }
            // Both date grids come from the current stock and date range, differing only in
            // period. The series produced in from_type is indexed by from_dates, so its length
            // must cover from_dates.
            long[] from_dates = Globals.dataProvider.GetDateArray(Functions.StockInfo, from_type, Functions.BeginDate, Functions.EndDate, Signal.useRealData);
            long[] to_dates = Globals.dataProvider.GetDateArray(Functions.StockInfo, to_type, Functions.BeginDate, Functions.EndDate, Signal.useRealData);
            float[] values = new float[to_dates.Length];
            int toIndex = 0;
            int fromIndex = 0;
            float last = float.NaN;
            // Same merge as changeVarValuesByDate. Each bar in to_type takes the value at the same
            // date, or else the value at the next later from_type date. Bars after the last
            // from_type date repeat the last value taken.
            while (toIndex < to_dates.Length)
            {
                if (fromIndex >= from_dates.Length)
                {
                    values[toIndex++] = last;
                }
                else if (from_dates[fromIndex] < to_dates[toIndex])
                {
                    fromIndex++;
                }
                else if (from_dates[fromIndex] == to_dates[toIndex])
                {
                    values[toIndex] = var.CurrentValues[fromIndex];
                    last = var.CurrentValues[fromIndex];
                    toIndex++;
                }
                else
                {
                    last = var.CurrentValues[fromIndex];
                    values[toIndex] = last;
                    toIndex++;
                }
            }
            var.CurrentValues = values;
            var.Length = values.Length;
            return var;
        }

        /// <summary>
        /// Broadcasts a scalar into a series of DATACOUNT() copies, so a referenced formula that
        /// yields one value can be combined like a series. For example, 3.5 with a count of 4
        /// becomes {3.5, 3.5, 3.5, 3.5}. Any type other than SINGLE is left unchanged.
        /// </summary>
        private void extendVarValuesByDATA_TYPE(Variables var)
        {
            if (var.ValueType != Value_Type.MULTIPLE)
            {
                if (var.ValueType == Value_Type.SINGLE)
                {
                    var.ValueType = Value_Type.MULTIPLE;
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
        /// Fallback for a bare name that is not a known formula. The external index data is
        /// requested for the current stock's dates in the current period. Returns null when the
        /// name is unknown or no data comes back.
        /// </summary>
        private Variables getDataFromOtherSource(string name)
        {
            if (!OtherIndexDataSource.ContainKey(name))
            {
                return null;
            }
            // The dates passed in here come from the current stock, so the returned array is
            // expected to line up with the current bars without a merge.
            long[] dateArray = Globals.dataProvider.GetDateArray(Functions.StockInfo, Functions.DataType, Functions.BeginDate, Functions.EndDate, Signal.useRealData);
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

        /// <summary>
        /// Fetches one quote field of another stock for the current period, date range and bonus
        /// type. The result is then aligned onto the current stock's dates.
        /// </summary>
        private Variables getOtherStockCodeData(string data, StockInfo s)
        {
            Variables variables = new Variables();
            variables.ValueType = Value_Type.MULTIPLE;
            // These dates belong to the current stock and form the target grid. They are read
            // before the quote data because the merge needs both.
            long[] dates = Globals.dataProvider.GetDateArray(Functions.StockInfo, Functions.DataType, Functions.BeginDate, Functions.EndDate, Signal.useRealData);
            variables.CurrentValues = Globals.dataProvider.GetQuoteData(s, data, Functions.BonusType, Functions.DataType, Functions.BeginDate, Functions.EndDate, Signal.useRealData);
            long[] otherDates = Globals.dataProvider.GetDateArray(s, Functions.DataType, Functions.BeginDate, Functions.EndDate, Signal.useRealData);
            // The other stock's own dates are the source, and the current stock's dates are the
            // target grid.
            variables = this.changeVarValuesByDate(variables, otherDates, dates);
            if (variables.CurrentValues != null)
            {
                return variables;
            }
            return null;
        }

        /// <summary>
        /// Maps a period suffix to a DATA_TYPE. Unrecognized text falls back to the current
        /// Functions.DataType. In that case the callers' period swap has no effect, and
        /// changetoAnotherDATA_TYPE returns early because both types match.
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
        /// Splits an integer laid out as year * 10000 + month * 100 + day into its three parts. For
        /// example, 123456 gives year 12, month 34 and day 56. The DateTime constructor throws when
        /// the month or day falls outside the calendar.
        /// </summary>
        private DateTime GetDateTimeByNum(int date)
        {
            int year = date / 10000;
            int month = (date - (year * 10000)) / 100;
            int day = (date - (year * 10000)) - (month * 100);
            return new DateTime(year, month, day);
        }

        /// <summary>
        /// Evaluates the right-hand side first. A null value returns without touching the target.
        /// With an index, one element of an array, series or string array is written. Without an
        /// index, an array or string array is filled entirely, and any other target takes the value
        /// through RefValue.
        /// </summary>
        object IAstVisitor.Visit(AssignStatement assignStatement, int data)
        {
            IDXExpression identifier = assignStatement.IDXExpression;
            // An assignment's own Id, when it is not -1, replaces data for the right-hand side. A
            // drawing call nested there then picks the painting element belonging to this
            // statement.
            if (assignStatement.Id != -1)
            {
                data = assignStatement.Id;
            }
            Variables value = assignStatement.AssignExpression.AcceptVisitor(this, data) as Variables;
            if (value == null)
            {
                return null;
            }
            Variables target = unit.SymTable[identifier.IDX];
            if ((identifier.TimeOffset != null) && (identifier.TimeOffset != Expression.Null))
            {
                Variables offset = (Variables) identifier.TimeOffset.AcceptVisitor(this, data);
                // The index is truncated to an int and is 1-based. Index 1 writes element 0, and
                // index Length writes the last element. Index 0, a negative index or one above
                // Length is ignored.
                int index = (int) offset.CurrentValue;
                if ((index <= target.Length) && (index > 0))
                {
                    if ((target.ValueType == Value_Type.ARRAY) || (target.ValueType == Value_Type.MULTIPLE))
                    {
                        // Only the scalar CurrentValue of the right-hand side is written, even if
                        // that side is a series.
                        target.CurrentValues[index - 1] = value.CurrentValue;
                    }
                    else if (target.ValueType == Value_Type.STRARRAY)
                    {
                        target.CurrentStrValues[index - 1] = value.CurrentStrValue;
                    }
                }
                return null;
            }
            // An unindexed assignment to an array or string array sets every element to the same
            // value. It does not replace the array.
            switch (target.ValueType)
            {
                case Value_Type.ARRAY:
                {
                    for (int i = 0; i < target.Length; i++)
                    {
                        target.CurrentValues[i] = value.CurrentValue;
                    }
                    return null;
                }
                case Value_Type.STRARRAY:
                {
                    for (int j = 0; j < target.Length; j++)
                    {
                        target.CurrentStrValues[j] = value.CurrentStrValue;
                    }
                    return null;
                }
            }
            target.RefValue(value);
            return null;
        }

        /// <summary>
        /// Sets the flag only. The enclosing loop visitor ends the loop when it sees the flag after
        /// a body node.
        /// </summary>
        object IAstVisitor.Visit(BreakStatement breakStatement, int data)
        {
            this.isbreak = true;
            return null;
        }

        /// <summary>
        /// The color is kept as its source text. AnalyseParas converts it with
        /// Util.GetColorByString only when it is passed to a Color parameter.
        /// </summary>
        object IAstVisitor.Visit(ColorExpression colorExpression, int data)
        {
            Variables variables = new Variables();
            variables.ValueType = Value_Type.COLOR;
            variables.CurrentStrValue = colorExpression.ColorExp;
            return variables;
        }

        /// <summary>
        /// A constant is numeric unless its num is NaN. In that case it is treated as a string,
        /// using val.
        /// </summary>
        object IAstVisitor.Visit(ConstExpression constExpression, int data)
        {
            Variables variables = new Variables();
            ConstValue constValue = constExpression.Const;
            if (!float.IsNaN(constValue.num))
            {
                variables.ValueType = Value_Type.SINGLE;
                variables.CurrentValue = constValue.num;
                return variables;
            }
            variables.ValueType = Value_Type.STRING;
            variables.CurrentStrValue = constValue.val;
            return variables;
        }

        /// <summary>
        /// Sets the flag only. The enclosing loop ends the current pass and moves on to its next
        /// bound or condition check.
        /// </summary>
        object IAstVisitor.Visit(ContinueStatement continueStatement, int data)
        {
            this.iscontinue = true;
            return null;
        }

        /// <summary>
        /// For each declared name, evaluates the length and initial value found at the same index
        /// in varLengths and varValues. Those lists must therefore be at least as long as varNames.
        /// A null length or value empties the variable. Otherwise an array or string array is
        /// reallocated and filled with the initial value.
        /// </summary>
        object IAstVisitor.Visit(DeclareStatement declareStatement, int data)
        {
            if ((declareStatement.varNames == null) || (declareStatement.varNames.Count == 0))
            {
                return null;
            }
            for (int i = 0; i < declareStatement.varNames.Count; i++)
            {
                Variables variables = unit.SymTable[declareStatement.varNames[i]];
                Variables length = declareStatement.varLengths[i].AcceptVisitor(this, data) as Variables;
                Variables value = declareStatement.varValues[i].AcceptVisitor(this, data) as Variables;
                // A scalar has no length and starts again from its declared value.
                if (declareStatement.varLengths[i].IsNull && (value != null))
                {
                    variables.RefValue(value);
                    continue;
                }
                if ((length == null) || (value == null))
                {
                    // Emptying sets Length to 0 and both value arrays to null. A later indexed
                    // read then finds every index out of range and returns null.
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
                            // The length is truncated, so 3.9 allocates three elements. Declaring
                            // again reallocates the array and discards earlier contents.
                            variables.Length = (int) length.CurrentValue;
                            variables.CurrentValues = new float[variables.Length];
                            for (int j = 0; j < variables.Length; j++)
                            {
                                variables.CurrentValues[j] = value.CurrentValue;
                            }
                            break;
                        }
                        case Value_Type.STRARRAY:
                        {
                            variables.Length = (int) length.CurrentValue;
                            variables.CurrentStrValues = new string[variables.Length];
                            for (int k = 0; k < variables.Length; k++)
                            {
                                variables.CurrentStrValues[k] = value.CurrentStrValue;
                            }
                            break;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// A standalone expression stores its result in the output list at Id - 1, so Ids are
        /// 1-based. A call to a drawing function is evaluated only when calcForDrawing is set, and
        /// its result is never stored. Only a call at the top of the statement counts as drawing; a
        /// drawing call nested inside another expression is not detected here.
        /// </summary>
        object IAstVisitor.Visit(ExpressionStatement expressionStatement, int data)
        {
            bool isDrawing = false;
            Dictionary<string, FUNC_DEF> functionsDefList = Globals.FunctionsDefList;
            if (expressionStatement.SingleExpression is FunExpression)
            {
                FunExpression singleExpression = (FunExpression) expressionStatement.SingleExpression;
                if (functionsDefList.ContainsKey(singleExpression.FUN) && (functionsDefList[singleExpression.FUN].FunctionType == FUN_TYPE.IS_Drawing))
                {
                    isDrawing = true;
                }
            }
            if (isDrawing && !this.calcForDrawing)
            {
                return null;
            }
            int id = expressionStatement.Id;
            // The statement Id is passed as data, so Visit(FunExpression) gives a drawing call
            // PaintingElements[Id - 1].
            Variables value = (Variables) expressionStatement.SingleExpression.AcceptVisitor(this, id);
            if (!isDrawing && (value != null))
            {
                this.unit.OutputList[id - 1].RefValue(value);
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
            // The loop counter is a float. Each pass writes it into the loop variable's
            // CurrentValue in the symbol table before the body runs. A null start or bound skips
            // the loop entirely.
            INode body = forStatement.LoopStatement;
            Variables start = (Variables) forStatement.PreValue.AcceptVisitor(this, data);
            Variables stop = (Variables) forStatement.PostValue.AcceptVisitor(this, data);
            if ((start != null) && (stop != null))
            {
                float end = stop.CurrentValue;
                if (forStatement.Increase)
                {
                    for (float i = start.CurrentValue; i <= end; i += 1f)
                    {
                        this.unit.SymTable[forStatement.LoopVar].CurrentValue = i;
                        // The body is a sibling chain. A break clears its flag and leaves the
                        // whole for statement. A continue clears its flag and ends only this pass.
                        for (INode node = body; (node != Statement.Null) && (node != null); node = node.Sibling)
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
                        // If the bound evaluates to null after a pass, the loop ends instead of
                        // reusing the old bound.
                        stop = (Variables) forStatement.PostValue.AcceptVisitor(this, data);
                        if (stop == null)
                        {
                            break;
                        }
                        end = stop.CurrentValue;
                    }
                }
                else
                {
                    // Counting down runs while the counter is at or above the bound. For example,
                    // 4 down to 1 runs for 4, 3, 2 and 1.
                    for (float i = start.CurrentValue; i >= end; i -= 1f)
                    {
                        this.unit.SymTable[forStatement.LoopVar].CurrentValue = i;
                        for (INode node = body; (node != Statement.Null) && (node != null); node = node.Sibling)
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
                        stop = (Variables) forStatement.PostValue.AcceptVisitor(this, data);
                        if (stop == null)
                        {
                            break;
                        }
                        end = stop.CurrentValue;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Resolves the formula-level function name through FunctionsDefList to its first
        /// implementation name. That name then selects a reflected MethodInfo and a
        /// FastInvokeHandler, which is called with a null target. Arguments come from AnalyseParas
        /// and are then adjusted for self-defined and drawing functions. Any exception during
        /// conversion or the call yields null.
        /// </summary>
        object IAstVisitor.Visit(FunExpression funExpression, int data)
        {
            Expression[] paramList = funExpression.ParamList;
            // These lookups sit outside the try, so an unknown function name raises
            // KeyNotFoundException to the caller instead of yielding null.
            FUNC_DEF func_def = Globals.FunctionsDefList[funExpression.FUN];
            string key = func_def.FunctionNames[0];
            MethodInfo method = Globals.FunctionList[key];
            FastInvokeHandler handler = Globals.FunctionExeDic[key];
            Type returnType = method.ReturnType;
            object result = null;
            try
            {
                object[] parameters = this.AnalyseParas(method, paramList);
                int length = (parameters == null) ? 0 : parameters.Length;
                int argCount = (paramList == null) ? 0 : paramList.Length;
                // A call with no supplied arguments goes ahead with a null argument array. A call
                // whose arguments failed to convert has a nonzero argCount and returns null.
                if (length == 0)
                {
                    if (argCount != length)
                    {
                        return null;
                    }
                }
                else
                {
                    if ((func_def.FunctionType == FUN_TYPE.IS_Self_Define_Function) && (argCount == 1))
                    {
                        // A self-defined function called with one argument gets -1 in its second
                        // and third slots. The method must have at least three parameters, or the
                        // indexing throws and the catch returns null.
                        parameters[1] = -1;
                        parameters[2] = -1;
                        argCount = 3;
                    }
                    if (func_def.FunctionType == FUN_TYPE.IS_Drawing)
                    {
                        // The last declared parameter of a drawing function receives the unit's
                        // painting element. data is 1-based, coming from the statement Id.
                        parameters[length - 1] = this.unit.PaintingElements[data - 1];
                        if (func_def.FunctionNames[0] == "DRAWICON")
                        {
                            // The third argument was converted by AnalyseParas to an int or a
                            // string. For example, 3 becomes "DEF3" and the text flag becomes
                            // "CUSTOM" followed by flag.
                            object icon = parameters[2];
                            string iconKey = "";
                            Type type = icon.GetType();
                            if (type == typeof(int))
                            {
                                iconKey = "DEF" + icon.ToString();
                            }
                            else if (type == typeof(string))
                            {
                                iconKey = "CUSTOM" + icon;
                            }
                            parameters[2] = iconKey;
                        }
                    }
                }
                result = handler(null, parameters);
            }
            catch
            {
                return null;
            }
            if (result != null)
            {
                Variables target = new Variables();
                // A float[] result is shaped by the expression's ExpValueType. SINGLE keeps only
                // the first element, and MULTIPLE keeps the whole array with its length.
                if (returnType == typeof(float[]))
                {
                    float[] values = (float[]) result;
                    switch (funExpression.ExpValueType)
                    {
                        case Value_Type.SINGLE:
                            target.CurrentValue = values[0];
                            target.ValueType = Value_Type.SINGLE;
                            break;

                        case Value_Type.MULTIPLE:
                            target.CurrentValues = values;
                            target.ValueType = Value_Type.MULTIPLE;
                            target.Length = values.Length;
                            break;
                    }
                    return target;
                }
                // A float result becomes SINGLE and a string becomes STRING. Any other non-null
                // return type gives a Variables with no value assigned here, not null.
                if (returnType == typeof(float))
                {
                    target.CurrentValue = (float) result;
                    target.ValueType = Value_Type.SINGLE;
                }
                else if (returnType == typeof(string))
                {
                    target.CurrentStrValue = (string) result;
                    target.ValueType = Value_Type.STRING;
                }
                return target;
            }
            return null;
        }

        /// <summary>
        /// An indexed read returns one element as a new SINGLE or STRING, using a 1-based index. An
        /// out-of-range index, or a symbol that is not an array type, gives null. An unindexed read
        /// returns a new Variables filled by CopyValue. Calc then reassigns fields on that new
        /// object, not on the symbol table entry.
        /// </summary>
        object IAstVisitor.Visit(IDXExpression idxExpression, int data)
        {
            string name = idxExpression.IDX;
            Variables target = null;
            Expression timeOffset = idxExpression.TimeOffset;
            if ((timeOffset != null) && (timeOffset != Expression.Null))
            {
                Variables offset = (Variables) timeOffset.AcceptVisitor(this, data);
                // The index is truncated. For example, 2.9 reads element 2, which is array slot 1.
                int index = (int) offset.CurrentValue;
                Variables symbol = unit.SymTable[name];
                if ((index > symbol.Length) || (index <= 0))
                {
                    return null;
                }
                switch (symbol.ValueType)
                {
                    case Value_Type.ARRAY:
                    case Value_Type.MULTIPLE:
                    {
                        target = new Variables();
                        target.CurrentValue = symbol.CurrentValues[index - 1];
                        target.ValueType = Value_Type.SINGLE;
                        break;
                    }
                    case Value_Type.STRARRAY:
                    {
                        target = new Variables();
                        target.CurrentStrValue = symbol.CurrentStrValues[index - 1];
                        target.ValueType = Value_Type.STRING;
                        break;
                    }
                }
            }
            else
            {
                target = new Variables();
                target.CopyValue(unit.SymTable[name]);
            }
            return target;
        }

        /// <summary>
        /// A condition counts as true only when CurrentValue is above 0, so negative values choose
        /// the false branch. A null condition runs neither branch. Each branch stops at once when
        /// break or continue is set, leaving the flag for the enclosing loop.
        /// </summary>
        object IAstVisitor.Visit(IfElseStatement ifStatement, int data)
        {
            Variables condition = (Variables) ifStatement.Condition.AcceptVisitor(this, data);
            if (condition != null)
            {
                if (condition.CurrentValue > 0f)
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
                for (INode node = ifStatement.FalseStatement; (node != Statement.Null) && (node != null); node = node.Sibling)
                {
                    node.AcceptVisitor(this, data);
                    if (this.isbreak || this.iscontinue)
                    {
                        return null;
                    }
                }
            }
            return null;
        }

        object IAstVisitor.Visit(InvokeStringExpression invokeStringExp, int data)
        {
            string invokeToken = invokeStringExp.InvokeToken;
            char[] separator = new char[] { '#', '$', '.' };
            // The token is split on '#', '$' and '.', with empty pieces dropped. parts[0] is
            // always the formula or stock name. What follows depends on InvokeType: a line name,
            // then a period, or for WITHPOUND a period directly after the name.
            string[] parts = invokeToken.Split(separator, StringSplitOptions.RemoveEmptyEntries);
            string name = "";
            string line = "";
            switch (invokeStringExp.InvokeType)
            {
                case InvokeStringType.WITHDOT:
                    name = parts[0];
                    line = parts[1];
                    // Refers to a named output line of another formula in the current period.
                    return this.traverseOtherNode(name, line, invokeStringExp);

                case InvokeStringType.WITHDOT_AND_POUND:
                {
                    name = parts[0];
                    DATA_TYPE period = this.getValueTypeByString(parts[2]);
                    line = parts[1];
                    DATA_TYPE dataType = Functions.DataType;
                    // Functions.DataType is global state read by the data provider calls. It is
                    // switched to the requested period while the referenced formula runs, then
                    // restored before the result is mapped back to the current period's bars.
                    Functions.DataType = period;
                    Variables variables = this.traverseOtherNode(name, line, invokeStringExp);
                    Functions.DataType = dataType;
                    return this.changetoAnotherDATA_TYPE(variables, period, dataType);
                }
                case InvokeStringType.WITHDOLLAR:
                {
                    name = parts[0];
                    line = parts[1];
                    StockInfo s = new StockInfo();
                    // A two-letter SZ or SH prefix sets the market and is removed from the code,
                    // so "SZ" followed by digits keeps only the digits. Without a prefix, the
                    // whole name is the code and MarketType keeps its default.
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
                    // The field name is lowercased before the quote data lookup.
                    return this.getOtherStockCodeData(line.ToLower(), s);
                }
                case InvokeStringType.WITHNOTHING:
                    name = parts[0];
                    // A bare name that is not a known formula is looked up in the external index
                    // data. A known formula uses its first output line.
                    if (!Globals.Global_SymTable.ContainsKey(name))
                    {
                        return this.getDataFromOtherSource(name);
                    }
                    line = Globals.Global_SymTable[name].OutputList[0].Name;
                    return this.traverseOtherNode(name, line, invokeStringExp);

                case InvokeStringType.WITHPOUND:
                {
                    name = parts[0];
                    DATA_TYPE period = this.getValueTypeByString(parts[1]);
                    // WITHPOUND has no line part, so the period is parts[1] and the line is the
                    // referenced formula's first output.
                    line = Globals.Global_SymTable[name].OutputList[0].Name;
                    DATA_TYPE dataType = Functions.DataType;
                    Functions.DataType = period;
                    Variables variables = this.traverseOtherNode(name, line, invokeStringExp);
                    Functions.DataType = dataType;
                    return this.changetoAnotherDATA_TYPE(variables, period, dataType);
                }
            }
            return null;
        }

        /// <summary>
        /// Both operands are evaluated before Calc, left first. A missing left operand selects the
        /// unary NOT path in Calc. Any exception thrown while computing becomes a null result.
        /// </summary>
        object IAstVisitor.Visit(OpExpression opExpression, int data)
        {
            Expression left = opExpression.Left;
            Expression right = opExpression.Right;
            object leftValue = (left == null) ? null : left.AcceptVisitor(this, data);
            object rightValue = (right == null) ? null : right.AcceptVisitor(this, data);
            Variables variables = null;
            try
            {
                variables = this.Calc(leftValue as Variables, rightValue as Variables, opExpression.OpType);
            }
            catch
            {
                variables = null;
            }
            return variables;
        }

        /// <summary>
        /// Writes a named output line. An own Id that is not -1 replaces data, as in an assignment.
        /// A null value clears the line, so no value from an earlier evaluation stays behind.
        /// </summary>
        object IAstVisitor.Visit(OutputStatement outputStatement, int data)
        {
            if (outputStatement.Id != -1)
            {
                data = outputStatement.Id;
            }
            Variables value = (Variables) outputStatement.AssignExpression.AcceptVisitor(this, data);
            string outputToken = outputStatement.OutputToken;
            if (value != null)
            {
                unit.SymTable[outputToken].RefValue(value);
            }
            else
            {
                unit.SymTable[outputToken].Clear();
            }
            return null;
        }

        /// <summary>
        /// Parameter expression nodes yield no value here, so Calc gets null for them and returns
        /// null.
        /// </summary>
        object IAstVisitor.Visit(ParaExpression paraExpression, int data)
        {
            return null;
        }

        /// <summary>
        /// Variable expression nodes also yield no value here, with the same null result when
        /// combined by Calc.
        /// </summary>
        object IAstVisitor.Visit(VarExpression varExpression, int data)
        {
            return null;
        }

        /// <summary>
        /// The condition is checked before the first pass. A null condition, or one not above 0,
        /// skips the loop. After each pass it is evaluated again, and a null result ends the loop.
        /// Break and continue flags are handled as in the for loop.
        /// </summary>
        object IAstVisitor.Visit(WhileDoStatement whiledoStatement, int data)
        {
            bool running = false;
            Variables variables = (Variables) whiledoStatement.Condition.AcceptVisitor(this, data);
            if (variables != null)
            {
                running = variables.CurrentValue > 0f;
            }
            while (running)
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
                running = variables.CurrentValue > 0f;
            }
            return null;
        }

        /// <summary>
        /// Runs another compile unit from scratch with a new non-drawing visitor and returns one of
        /// its output lines. Parameters are set first. With no usable argument list, every
        /// parameter gets its default. Otherwise each parameter takes its positional argument if it
        /// lies within MinValue and MaxValue, and the default if not. For example, with range 1 to
        /// 100 and default 12, an argument of 250 gives 12 and an argument of 20 gives 20.
        /// </summary>
        private Variables traverseOtherNode(string name, string line, InvokeStringExpression invokeStringExp)
        {
            IComplieUnit otherUnit = Globals.Global_SymTable[name];
            INode treeNode = otherUnit.TreeNode;
            IAstVisitor visitor = new AstVisitor(otherUnit, false);
            List<float> paras = this.AnalyseParasForInvokeString(invokeStringExp.ParamList);
            if (paras == null)
            {
                List<Parameters> parasList = otherUnit.ParasList;
                for (int i = 0; i < parasList.Count; i++)
                {
                    Parameters parameters = parasList[i];
                    parameters.CurrentValue = parameters.DefaultValue;
                }
            }
            else
            {
                List<Parameters> parasList = otherUnit.ParasList;
                for (int j = 0; j < parasList.Count; j++)
                {
                    Parameters parameters = parasList[j];
                    if (j >= paras.Count)
                    {
                        parameters.CurrentValue = parameters.DefaultValue;
                    }
                    else
                    {
                        float f = paras[j];
                        parameters.CurrentValue = ((f >= parameters.MinValue) && (f <= parameters.MaxValue)) ? f : parameters.DefaultValue;
                    }
                }
            }
            // Each top-level statement of the other unit is visited with data 0.
            while ((treeNode != null) && (treeNode != Statement.Null))
            {
                treeNode.AcceptVisitor(visitor, 0);
                treeNode = treeNode.Sibling;
            }
            Variables target = null;
            // Every output line is cleared after the scan, whether it matched or not, so the
            // referenced unit keeps no results after the call. If several lines share the name,
            // the last non-empty match wins.
            foreach (OutputLines outputLine in otherUnit.OutputList)
            {
                if (outputLine.Name == line)
                {
                    // A series line with no values is skipped. If no other line matches, the
                    // result is null.
                    if ((outputLine.ValueType == Value_Type.MULTIPLE) && (outputLine.CurrentValues == null))
                    {
                        continue;
                    }
                    target = new Variables();
                    target.CurrentValues = outputLine.CurrentValues;
                    target.CurrentValue = outputLine.CurrentValue;
                    target.ValueType = outputLine.ValueType;
                    target.Length = outputLine.Length;
                    // A scalar output is broadcast to one value per bar, so callers can combine it
                    // with series like any other reference result.
                    this.extendVarValuesByDATA_TYPE(target);
                }
                outputLine.Clear();
            }
            return target;
        }
    }
}
