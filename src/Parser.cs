/*
 * Parses formula source from an ILexer by recursive descent into a tree of statements and
 * expressions. While parsing it fills the compile unit's symbol table, parameter list, output list
 * and painting-element list, and reports problems through the inherited error collector. Parse
 * drives stmts, and stmts calls stmt once per statement. stmt dispatches on the leading token;
 * when that attempt records errors, it can rewind the lexer and re-read the statement as a bare
 * output expression. Expressions pass down a precedence chain from ParseExpression to factor, and
 * checkExpressionValueType infers their value types and validates function calls against
 * Globals.FunctionsDefList. Default colors come from ColorSelection, which Parse resets first, so
 * colors are handed out in source order on every parse.
 */
using System;
using System.Collections.Generic;
using BRITEZA.IndexCenterCore.Common;
using System.Reflection;


namespace BRITEZA.IndexCenterCore
{
    /// <summary>
    /// Holds no parser state of its own beyond needParseExpStmt; lexer, errors, complieunit, Expect
    /// and SynErr are inherited from AbstractParser, and every method reads and advances the shared
    /// lexer's CurrentToken, so the order of calls is the order tokens are consumed.
    /// </summary>
    public class Parser : AbstractParser
    {
        /// <summary>
        /// When true, a statement attempt that ends with errors is retried as an expression
        /// statement by stmt. Statement parsers clear it once they have read a token that can only
        /// belong to their own form, such as THEN, an assignment sign or a declaration keyword, so
        /// real errors in those forms are kept instead of being masked by the retry.
        /// </summary>
        bool needParseExpStmt = true;

        /// <summary>
        /// Only hands the lexer to the base class; nothing is read until Parse is called.
        /// </summary>
        public Parser(ILexer lexer)
            : base(lexer)
        {
        }
        #region 语法分析实现

        public override void Parse()
        {
            // Restarts the default color sequence, so each GetColor call below yields colors in
            // the same order for the same source, whatever was parsed before.
            ColorSelection.Reset();
            INode t = null;
            // Primes the lexer so CurrentToken holds the first token; every later method assumes
            // CurrentToken is the next unread token.
            lexer.NextToken();
            // An empty source is rejected outright and stmts is not called, so t stays null.
            if (lexer.CurrentToken.kind == TokenType.ENDFILE)
            {
                errors.Error(lexer.CurrentToken.line, lexer.CurrentToken.col, "必须有至少一个输出表达式!");
            }
            else
                t = stmts();
            // stmts returns at END or after the first error as well as at end of file, so anything
            // left here means a stray END or an unfinished statement.
            if (lexer.CurrentToken.kind != TokenType.ENDFILE)
            {
                errors.Error(lexer.CurrentToken.line, lexer.CurrentToken.col, "非法代码终结符!");
            }
            // On success the lexer is disposed and the tree published; after any error the symbol
            // table and tree are set to null so callers see no half-built result.
            if (errors.count == 0)
            {
                this.Lexer.Dispose();
                this.complieunit.TreeNode = t;
            }
            else
            {
                this.complieunit.SymTable = null;
                this.complieunit.TreeNode = null;
            }
        }

        //完成
        private Statement stmts()
        {
            // t keeps the first statement as the head of the list. p is the tail, and each new
            // statement is chained through Sibling. Statements that return null and empty
            // statements are skipped, a BEGIN block is linked whole with p moved to its last
            // statement, and the loop stops at END, at end of file or at the first error.
            Statement t = null, p = null;
            t = stmt();
            // An empty first statement comes back as the Statement.Null sentinel; turning it into
            // null lets the loop below treat the list as still empty.
            if (t == Statement.Null)
                t = null;
            // Walks to the tail because a BEGIN block returns an already linked chain; for a block
            // holding A, B and C, p ends on C so the next statement is linked after C rather than
            // after A.
            for (p = t; p != null && p.Sibling != null; p = (Statement)p.Sibling) { }
            while (lexer.CurrentToken.kind != TokenType.ENDFILE && lexer.CurrentToken.kind != TokenType.END
                && errors.count == 0)
            {
                Statement q = null;
                q = stmt();
                if (q != null && q != Statement.Null)
                {
                    if (p == null)
                        t = q;
                    else
                        p.Sibling = q;
                    // Same tail walk for each new statement, so the list stays flat even when q is
                    // the head of a nested block's chain.
                    for (p = q; p.Sibling != null; p = (Statement)p.Sibling) { }
                }
            }
            return t;
        }

        /// <summary>
        /// Parses one statement and returns it, null, or Statement.Null for an empty one. If the
        /// chosen statement parser leaves errors and the flag is still set, the lexer is rewound
        /// and the statement is read again by expStmt as an output expression.
        /// </summary>
        private Statement stmt()
        {
            Statement t = null;
            // The starting token and error count are the rewind point: BackToToken returns the
            // lexer here and ClearErrors drops the errors raised from this count onward.
            Token curToken = lexer.CurrentToken;
            int errcount = errors.count;

            // Saved because nested stmt calls for IF branches, loop bodies and BEGIN blocks change
            // the flag; it is restored on exit so an inner statement's choice does not leak into
            // the outer one.
            bool needParseExpStmt_Stacked = needParseExpStmt;
            // Each statement starts retry-eligible; only the cases below, or the parsers they
            // call, turn the retry off.
            needParseExpStmt = true;

            switch (lexer.CurrentToken.kind)
            {
                // IF leaves the flag set because IF( may begin the IF function used as an
                // expression; if_stmt clears it once the statement form is certain.
                case TokenType.IF:
                    t = if_stmt();
                    break;
                case TokenType.FOR:
                    // FOR, WHILE, INPUT and VARIABLE cannot begin an expression, so retrying as an
                    // expression would only hide their real errors.
                    needParseExpStmt = false;
                    t = for_stmt();
                    break;
                case TokenType.WHILE:
                    needParseExpStmt = false;
                    t = whiledo_stmt();
                    break;
                // An identifier may start an assignment, a named output or a plain expression;
                // assign_output_stmt decides by peeking at the next token.
                case TokenType.ID:
                    t = assign_output_stmt();
                    break;
                case TokenType.BREAK:
                    t = break_stmt();
                    break;
                case TokenType.CONTINUE:
                    t = continue_stmt();
                    break;
                case TokenType.INPUT:
                    needParseExpStmt = false;
                    t = input_stmt();
                    break;
                // A BEGIN block yields the chain from stmts, so one statement slot can hold
                // several statements; the semicolon after END is optional.
                case TokenType.BEGIN:
                    Expect(TokenType.BEGIN);
                    t = stmts();
                    Expect(TokenType.END);
                    if (lexer.CurrentToken.kind == TokenType.SEMI)
                        Expect(TokenType.SEMI);
                    break;
                case TokenType.VARIABLE:
                    needParseExpStmt = false;
                    t = variable_stmt();
                    break;
                // The sentinel lets callers tell an empty statement from a failed one; stmts skips
                // both.
                case TokenType.SEMI:
                    Expect(TokenType.SEMI);
                    t = Statement.Null;
                    break;
                // Reached when END stands where a statement is expected, such as the first
                // statement in stmts or an IF branch; END is consumed and null returned.
                case TokenType.END:
                    Expect(TokenType.END);
                    break;
                default:
                    // With the flag still set, this error is cleared by the retry below, which
                    // re-reads the statement from its first token as an expression.
                    errors.Error(lexer.CurrentToken.line, lexer.CurrentToken.col, "无效的语句开始!");
                    lexer.NextToken();
                    break;
            }

            // Example: with A a declared numeric variable, the statement A+B; enters the ID case,
            // assign_output_stmt sees PLUS after A and reports an error without clearing the flag,
            // so that error is dropped and expStmt parses A+B as an unnamed output.
            if (errors.count != 0 && needParseExpStmt)
            {
                errors.ClearErrors(errcount);
                lexer.BackToToken(curToken);
                t = expStmt();
            }

            needParseExpStmt = needParseExpStmt_Stacked;
            return t;
        }

        private Statement expStmt()
        {
            Statement t = null;

            // Position of the expression's first token, used when reporting type errors found
            // after the whole expression has been read.
            int lineOfExp = lexer.CurrentToken.line;
            int colOfExp = lexer.CurrentToken.col;
            Expression expr = ParseExpression();
            bool isFunExp = false;
            FUNC_DEF fdd = null;
            PaintingOptions po = null;

            OutputLines output = null;
            IPaintingElement element = null;

            // A comma after the expression introduces drawing options; po stays null when there
            // are none.
            if (lexer.CurrentToken.kind == TokenType.COMMA)    //尝试解析描绘选项
            {
                Expect(TokenType.COMMA);
                po = parseDrawingOptions();
            }

            //语法树里，画板元素指定为-1
            if (expr is FunExpression)
            {
                FunExpression fe = (FunExpression)expr;
                // A function call counts as painting only when its name is registered and its
                // definition is PAINT_FUN; any other call is output as a plain line.
                if (Globals.FunctionsDefList.ContainsKey(fe.FUN))
                {
                    fdd = Globals.FunctionsDefList[fe.FUN];
                    isFunExp = (fdd.FunctionType == FUN_TYPE.PAINT_FUN);
                }
            }
            else if (expr is ColorExpression)
            {
                // A color expression cannot be output by itself; the method returns null, and
                // expStmt has no retry of its own.
                errors.Error(lexer.CurrentToken.line, lexer.CurrentToken.col, "输出表达式类型错误!");
                return t;
            }

            if (isFunExp)        //构造客户端显示元素描述
            {
                // Painting calls become a typed element configured from the options instead of an
                // output line.
                element = parsePaintingElement(fdd, po);
            }
            else
            {
                // An unnamed output: the empty Name marks it as anonymous, and it gets no
                // symbol-table entry.
                output = new OutputLines();
                output.Name = "";
                output.VarType = VarType.OUT;


                // Explicit options are copied onto the line; without them GenerateOutputProperties
                // supplies defaults and takes the next color from the sequence.
                if (po != null)
                {
                    output.LineColor = po.PaintingColor;
                    output.LineStyle = po.Style;
                    output.NoAxis = po.NoAxis;
                    output.Offset = po.Shift;
                    output.Precision = po.Precision;
                    output.Width = po.LineWidth;
                }
                else
                    GenerateOutputProperties(output);
            }

            // Expected after both branches, so an expression statement is only complete at its
            // semicolon.
            Expect(TokenType.SEMI);

            // Lists and the statement are only built when no error is pending. Id counts differ by
            // kind: after outputs O1 and O2 and painting P, PaintingElements holds 3 and P gets Id
            // 3; a further output O3 makes OutputList 3 and PaintingElements 4, and O3 gets Id 3
            // from OutputList.
            if (errors.count == 0)
            {
                t = new ExpressionStatement();
                ((ExpressionStatement)t).SingleExpression = expr;
                if (isFunExp)
                {
                    //画图函数解析
                    complieunit.PaintingElements.Add(element);
                    ((ExpressionStatement)t).Id = complieunit.PaintingElements.Count;
                }
                else
                {
                    //输出不会语法检查出类型错误，因为程序在通过变量解析时，就会分析是变量还是输出
                    output.ValueType = checkExpressionValueType(expr, lineOfExp, colOfExp);
                    complieunit.OutputList.Add(output);        //输出列表只有普通输出
                    complieunit.PaintingElements.Add(output);    //输出列表也可以看成画图元素列表的一部分
                    //用画图元素列表的顺序定义输出到客户端的顺序号
                    ((ExpressionStatement)t).Id = complieunit.OutputList.Count;
                }
            }

            return t;
        }

        //根据函数定义生成相应的画图元素
        private IPaintingElement parsePaintingElement(FUNC_DEF fdd, PaintingOptions po)
        {
            // Builds the client-side element for a painting function, applying only the options
            // each element kind uses. Kinds that draw a default color take it from ColorSelection
            // before looking at po, so they use up one color even when po then replaces it.
            IPaintingElement element=null;
            // Only the first registered name of the definition selects the kind; a name matched by
            // no case returns null.
            string funName = fdd.FunctionNames[0];

            switch (funName)
            {
                case "DRAWBKBMP":
                    // Background bitmap and background elements take no drawing options.
                    element = new BMPElement();
                    break;
                case "DRAWGBK":
                    element = new GBKElement();
                    break;
                case "DRAWICON":
                    element = new IconElement();
                    // Icons take alignment and pixel offset but no color.
                    if (po != null)
                    {
                        ((IconElement)element).Align = po.Align;
                        ((IconElement)element).Offset = po.PxOffset;
                    }
                    break;
                case "DRAWLINE":
                    element = new LineElement();
                    // Line elements accept DASH, DOT, LINE, SHORTDASH or NONE; any other style in
                    // po leaves the element's own default style in place.
                    if (po != null)
                    {
                        ((LineElement)element).LineWidth = po.LineWidth;
                        ((LineElement)element).LineColor = po.PaintingColor;
                        if (po.Style == LineStyle.DASH || po.Style == LineStyle.DOT || po.Style == LineStyle.LINE 
                            || po.Style == LineStyle.SHORTDASH|| po.Style == LineStyle.NONE)
                            ((LineElement)element).Style = po.Style;
                    }
                    break;
                case "DRAWNUMBER":
                    // The default color is assigned first and replaced only when options were
                    // given.
                    element = new NumberElement();
                    ((NumberElement)element).NumColor = ColorSelection.GetColor();
                    if (po != null)
                    {
                        ((NumberElement)element).NumColor = po.PaintingColor;
                        ((NumberElement)element).Offset = po.PxOffset;
                        ((NumberElement)element).Align = po.Align;
                    }
                    break;
                case "DRAWSL":
                    element = new SLElement();
                    ((SLElement)element).LineColor = ColorSelection.GetColor();
                    if (po != null)
                    {
                        ((SLElement)element).LineColor = po.PaintingColor;
                        ((SLElement)element).LineWidth = po.LineWidth;
                        // Unlike DRAWLINE, LINE is not among the accepted styles here or for
                        // POLYLINE, STICKLINE and VERTLINE.
                        if (po.Style == LineStyle.DASH || po.Style == LineStyle.DOT 
                            || po.Style == LineStyle.NONE || po.Style == LineStyle.SHORTDASH)
                            ((SLElement)element).Style = po.Style;
                    }
                    break;
                case "DRAWTEXTEX":
                case "DRAWTEXT":
                    // Both text functions build the same element, but only DRAWTEXT takes the
                    // pixel offset.
                    element = new TEXTElement();
                    ((TEXTElement)element).TextColor = ColorSelection.GetColor();
                    if (po != null)
                    {
                        ((TEXTElement)element).TextColor = po.PaintingColor;
                        ((TEXTElement)element).Align = po.Align;
                        if (funName == "DRAWTEXT")
                            ((TEXTElement)element).Offset = po.PxOffset;
                    }
                    break;
                case "FILLRGN":
                    element = new FILLRGNElement();
                    ((FILLRGNElement)element).RGNColor = ColorSelection.GetColor();
                    if (po != null)
                    {
                        ((FILLRGNElement)element).RGNColor = po.PaintingColor;
                    }
                    break;
                case "KLINE":
                    // Candle elements take color only and draw no default color.
                    element = new KLINEElement();
                    if (po != null)
                    {
                        ((KLINEElement)element).KLineColor = po.PaintingColor;
                    }
                    break;
                case "PARTLINE":
                    element = new PARTLINEElement();
                    if (po != null)
                    {
                        ((PARTLINEElement)element).LineWidth = po.LineWidth;
                        ((PARTLINEElement)element).PartLineColor = po.PaintingColor;
                        ((PARTLINEElement)element).Style = po.Style;
                    }
                    break;
                case "POLYLINE":
                    element = new POLYLINEElement();
                    ((POLYLINEElement)element).PolyLineColor = ColorSelection.GetColor();
                    if (po != null)
                    {
                        ((POLYLINEElement)element).LineWidth = po.LineWidth;
                        ((POLYLINEElement)element).PolyLineColor = po.PaintingColor;
                        if (po.Style == LineStyle.DASH || po.Style == LineStyle.DOT 
                            || po.Style == LineStyle.NONE || po.Style == LineStyle.SHORTDASH)
                            ((POLYLINEElement)element).Style = po.Style;
                    }
                    break;
                case "STICKLINE":
                    element = new STICKLINEElement();
                    ((STICKLINEElement)element).StickLineColor = ColorSelection.GetColor();
                    if (po != null)
                    {
                        ((STICKLINEElement)element).LineWidth = po.LineWidth;
                        ((STICKLINEElement)element).StickLineColor = po.PaintingColor;
                        if (po.Style == LineStyle.DASH || po.Style == LineStyle.DOT 
                            || po.Style == LineStyle.NONE || po.Style == LineStyle.SHORTDASH)
                            ((STICKLINEElement)element).Style = po.Style;
                    }
                    break;
                case "VERTLINE":
                    element = new VERTLINEElement();
                    ((VERTLINEElement)element).VertLineColor = ColorSelection.GetColor();
                    if (po != null)
                    {
                        ((VERTLINEElement)element).LineWidth = po.LineWidth;
                        if (po.Style == LineStyle.DASH || po.Style == LineStyle.DOT 
                            || po.Style == LineStyle.NONE || po.Style == LineStyle.SHORTDASH)
                            ((VERTLINEElement)element).Style = po.Style;
                        ((VERTLINEElement)element).VertLineColor = po.PaintingColor;
                    }
                    break;
            }

            return element;
        }

        /// <summary>
        /// Parses IF condition THEN statement [ELSE statement]. The condition must type-check as a
        /// single VAL; series conditions are rejected.
        /// </summary>
        private Statement if_stmt()
        {
            IfElseStatement t = null;

            t = new IfElseStatement();

            // The IF token's position anchors type errors in the condition, which are found only
            // after the whole condition is parsed.
            int condition_lineNo = lexer.CurrentToken.line;
            int condition_colNo = lexer.CurrentToken.col;

            Expect(TokenType.IF);

            // Without a following parenthesis this cannot be the IF function call form, so the
            // retry is turned off; with IF( the retry stays possible because factor reads IF( as a
            // function call.
            if (lexer.CurrentToken.kind != TokenType.LPAREN)
                needParseExpStmt = false;
            t.Condition = ParseExpression();
            // A missing condition is always reported and commits to the statement form.
            if (t.Condition == Expression.Null || t.Condition == null)
            {
                needParseExpStmt = false;
                errors.Error(lexer.CurrentToken.line, lexer.CurrentToken.col, "IF条件设定有误");
            }
            // Example: a condition comparing a VAL_ARRAY value with 0 checks as VAL_ARRAY and is
            // rejected; comparing two VAL variables gives VAL and passes.
            Value_Type condition_ExpressionValueType = checkExpressionValueType(t.Condition, condition_lineNo, condition_colNo);
            if (condition_ExpressionValueType != Value_Type.VAL)
            {
                errors.Error(condition_lineNo, condition_colNo, "IF条件只能为单值");
            }
            // Seeing THEN proves the statement form, so later errors in the branches stay
            // reported.
            if (lexer.CurrentToken.kind == TokenType.THEN)
                needParseExpStmt = false;
            Expect(TokenType.THEN);
            t.TrueStatement = stmt();
            // ELSE is optional; without it the false branch is the Statement.Null sentinel, never
            // null.
            if (lexer.CurrentToken.kind == TokenType.ELSE)
            {
                Expect(TokenType.ELSE);
                t.FalseStatement = stmt();
            }
            else
                t.FalseStatement = Statement.Null;
            return t;
        }

        /// <summary>
        /// Parses FOR var = start TO|other end DO statement. The loop variable must be an
        /// identifier and the body is one statement, so several statements need a BEGIN block.
        /// </summary>
        private Statement for_stmt()
        {
            ForStatement t = null;
            t = new ForStatement();

            Expect(TokenType.FOR);

            // An unknown loop variable is declared as a VAL variable; an existing entry is kept
            // with whatever type it has.
            if (!complieunit.SymTable.ContainsKey(lexer.CurrentToken.val))
            {
                Variables v = new Variables();
                v.Name = lexer.CurrentToken.val;
                v.ValueType = Value_Type.VAL;
                complieunit.SymTable.Add(v.Name, v);
            }
            t.LoopVar = lexer.CurrentToken.val;
            Expect(TokenType.ID);
            // Both = and := are accepted; passing the current kind to Expect just consumes that
            // token.
            if (lexer.CurrentToken.kind == TokenType.EQ || lexer.CurrentToken.kind == TokenType.ASSIGN)
            {
                Expect(lexer.CurrentToken.kind);
            }
            else
            {
                errors.Error(lexer.CurrentToken.line, lexer.CurrentToken.col, "语法错误");
            }
            t.PreValue = ParseExpression();
            // Increase is true only for TO; whatever token stands here is consumed as the
            // direction word.
            t.Increase = lexer.CurrentToken.kind == TokenType.TO ? true : false;
            Expect(lexer.CurrentToken.kind);
            t.PostValue = ParseExpression();
            Expect(TokenType.DO);
            t.LoopStatement = stmt();
            return t;
        }

        private Statement variable_stmt()
        {
            // The keyword must be followed by the OUTPUT token before the first name.
            Expect(TokenType.VARIABLE);
            Expect(TokenType.OUTPUT);
            // The statement keeps three parallel lists: for each declared name, varNames,
            // varLengths and varValues each get one entry at the same position, with
            // Expression.Null as the length of a scalar.
            DeclareStatement t = new DeclareStatement();
            bool next;
            do
            {
                if (lexer.CurrentToken.kind == TokenType.ID)
                {
                    if (complieunit.SymTable.ContainsKey(lexer.CurrentToken.val))
                    {
                        // The duplicate is reported; the method carries on and the entry below
                        // replaces the earlier one, so the error is returned rather than thrown.
                        errors.Error(lexer.CurrentToken.line, lexer.CurrentToken.col, "相同名字的变量或者参数已经声明");
                    }
                    Variables v = new Variables();
                    v.VarType = VarType.VAR;
                    v.Name = lexer.CurrentToken.val;
                    Expect(TokenType.ID);
                    // Array form NAME[length] = init: the length must check as VAL, and the
                    // initializer's type fixes the element type, VAL giving VAL_INDEX and STR
                    // giving STR_ARRAY.
                    if (lexer.CurrentToken.kind == TokenType.LIDX)
                    {
                        lexer.NextToken();
                        Expression exp = ParseExpression();
                        if (exp == null || checkExpressionValueType(exp, lexer.CurrentToken.line, lexer.CurrentToken.col) != Value_Type.VAL)
                        {
                            errors.Error(lexer.CurrentToken.line, lexer.CurrentToken.col, "错误的数组声明");
                            return t;
                        }
                        t.varLengths.Add(exp);
                        t.varNames.Add(v.Name);
                        Expect(TokenType.RIDX);
                        if (lexer.CurrentToken.kind != TokenType.ASSIGN && lexer.CurrentToken.kind != TokenType.EQ)
                        {
                            errors.Error(lexer.CurrentToken.line, lexer.CurrentToken.col, "错误的数组声明");
                            return t;
                        }
                        lexer.NextToken();
                        Expression exp2 = ParseExpression();
                        Value_Type tp = checkExpressionValueType(exp2, lexer.CurrentToken.line, lexer.CurrentToken.col);
                        if (tp != Value_Type.VAL && tp != Value_Type.STR)
                        {
                            errors.Error(lexer.CurrentToken.line, lexer.CurrentToken.col, "错误的数组声明");
                            return t;
                        }
                        switch (tp)
                        {
                            case Value_Type.VAL:
                                v.ValueType = Value_Type.VAL_INDEX; break;
                            case Value_Type.STR:
                                v.ValueType = Value_Type.STR_ARRAY; break;
                        }
                        t.varValues.Add(exp2);
                    }
                    else
                    {
                        // Scalar form needs = or := followed by a single literal token; a NUM
                        // gives VAL with its value stored, a STRING gives STR, and any other token
                        // leaves ValueType unchanged.
                        if (lexer.CurrentToken.kind != TokenType.ASSIGN && lexer.CurrentToken.kind != TokenType.EQ)
                        {
                            errors.Error(lexer.CurrentToken.line, lexer.CurrentToken.col, "错误的变量声明");
                            return t;
                        }
                        lexer.NextToken();
                        if (lexer.CurrentToken.kind == TokenType.STRING)
                        {
                            v.ValueType = Value_Type.STR;
                            v.CurrentStrValue = lexer.CurrentToken.val;
                        }
                        else if (lexer.CurrentToken.kind == TokenType.NUM)
                        {
                            v.ValueType = Value_Type.VAL;
                            v.CurrentValue = (float)lexer.CurrentToken.literalValue;
                        }
                        // The declared value is kept in the statement, with no length, so that
                        // every evaluation starts the scalar from it.
                        if (v.ValueType != Value_Type.UNKNOWN)
                        {
                            ConstExpression init = new ConstExpression();
                            // A string initializer stores NaN as its number, the same marker
                            // factor uses for string constants.
                            init.Const.num = v.ValueType == Value_Type.VAL ? v.CurrentValue : float.NaN;
                            init.Const.val = v.CurrentStrValue;
                            t.varNames.Add(v.Name);
                            t.varLengths.Add(Expression.Null);
                            t.varValues.Add(init);
                        }
                        // Skips the literal itself; the initializer is one token, so an expression
                        // there leaves a non-comma, non-semicolon token and the check below
                        // reports it.
                        lexer.NextToken();
                    }
                    // Registered only after the initializer is read, so that initializer cannot
                    // refer to the name being declared unless it was already in the table.
                    complieunit.SymTable[v.Name] = v;
                    // A comma continues with the next name and a semicolon ends the declaration;
                    // any other token stops with an error.
                    if (lexer.CurrentToken.kind == TokenType.COMMA)
                    {
                        Expect(TokenType.COMMA);
                        next = true;
                    }
                    else if (lexer.CurrentToken.kind == TokenType.SEMI)
                    {
                        Expect(TokenType.SEMI);
                        next = false;
                    }
                    else
                    {
                        errors.Error(lexer.CurrentToken.line, lexer.CurrentToken.col, "变量声明语法错误");
                        return t;
                    }
                }
                else
                {
                    // Anything but an identifier in name position is reported, skipped, and ends
                    // the declaration.
                    errors.Error(lexer.CurrentToken.line, lexer.CurrentToken.col, "错误的数组声明");
                    lexer.NextToken();
                    return t;
                }
            } while (next);
            return t;
        }

        private Statement input_stmt()
        {
            // Declares input parameters as NAME(default[,min[,max[,step]]]), each a NUM literal.
            // Results go only into the symbol table and ParasList; every path, success or error,
            // returns an empty DeclareStatement.
            Expect(TokenType.INPUT);
            Expect(TokenType.OUTPUT);
            bool next;
            do
            {
                // A new Parameters is treated as a first declaration when its Order is -1, which
                // the check further down relies on.
                Parameters v = new Parameters();
                v.VarType = VarType.PARA;
                v.Name = lexer.CurrentToken.val;
                if (lexer.CurrentToken.kind == TokenType.ID)
                {
                    // Declaring an existing parameter again is allowed and keeps its position; a
                    // variable or output with that name is an error.
                    if (complieunit.SymTable.ContainsKey(lexer.CurrentToken.val))
                    {
                        if (complieunit.SymTable[lexer.CurrentToken.val].VarType != VarType.PARA)
                        {
                            errors.Error(lexer.CurrentToken.line, lexer.CurrentToken.col, "相同名字的变量或输出已经声明");
                            return new DeclareStatement();
                        }
                        Parameters pp = (Parameters)complieunit.SymTable[lexer.CurrentToken.val];
                        v.Order = pp.Order; //保留参数的次序
                    }
                    Expect(TokenType.ID);
                    // The parenthesized default is required; a bare name is an error.
                    if (lexer.CurrentToken.kind == TokenType.LPAREN)
                    {
                        lexer.NextToken();  //消耗掉左括号，应为下一步处理数据时，
                        //并没有检查左右括号的语法问题。
                        if (lexer.CurrentToken.kind == TokenType.NUM)
                        {
                            float p = (float)lexer.CurrentToken.literalValue;
                            v.DefaultValue = p;
                            Expect(TokenType.NUM);
                        }
                        else
                        {
                            errors.Error(lexer.CurrentToken.line, lexer.CurrentToken.col, "错误的参数声明");
                            return new DeclareStatement();
                        }
                        // Each optional value is tried only if a comma follows the previous one.
                        // Example: P(5,1,100,1) sets default 5, minimum 1, maximum 100 and step 1,
                        // while P(5) sets only the default.
                        if (lexer.CurrentToken.kind == TokenType.RPAREN)
                        {
                            Expect(TokenType.RPAREN);
                        }
                        else
                        {
                            if (lexer.CurrentToken.kind == TokenType.COMMA)
                            {
                                Expect(TokenType.COMMA);
                                if (lexer.CurrentToken.kind == TokenType.NUM)
                                {
                                    float p = (float)lexer.CurrentToken.literalValue;
                                    v.MinValue = p;
                                    Expect(TokenType.NUM);
                                }
                                else
                                {
                                    errors.Error(lexer.CurrentToken.line, lexer.CurrentToken.col, "错误的参数声明");
                                    return new DeclareStatement();
                                }
                            }
                            if (lexer.CurrentToken.kind == TokenType.RPAREN)
                                Expect(TokenType.RPAREN);
                            else
                            {
                                if (lexer.CurrentToken.kind == TokenType.COMMA)
                                {
                                    Expect(TokenType.COMMA);
                                    if (lexer.CurrentToken.kind == TokenType.NUM)
                                    {
                                        float p = (float)lexer.CurrentToken.literalValue;
                                        v.MaxValue = p;
                                        Expect(TokenType.NUM);
                                    }
                                    else
                                    {
                                        errors.Error(lexer.CurrentToken.line, lexer.CurrentToken.col, "错误的参数声明");
                                        return new DeclareStatement();
                                    }
                                }
                                if (lexer.CurrentToken.kind == TokenType.RPAREN)
                                    Expect(TokenType.RPAREN);
                                else if (lexer.CurrentToken.kind == TokenType.COMMA)
                                {
                                    Expect(TokenType.COMMA);
                                    if (lexer.CurrentToken.kind == TokenType.NUM)
                                    {
                                        float p = (float)lexer.CurrentToken.literalValue;
                                        v.Step = p;
                                        Expect(TokenType.NUM);
                                    }
                                    else
                                    {
                                        errors.Error(lexer.CurrentToken.line, lexer.CurrentToken.col, "错误的参数声明");
                                        return new DeclareStatement();
                                    }
                                    // After a step value the closing parenthesis is required, as
                                    // no further value is read.
                                    Expect(TokenType.RPAREN);
                                }
                            }
                        }
                    }
                    else
                    {
                        errors.Error(lexer.CurrentToken.line, lexer.CurrentToken.col, "错误的参数声明");
                        return new DeclareStatement();
                    }
                    //之前使用参数直接替换，将导致出现同名变量时，引用关系无法保持
                    //如A:REF(C,5)修改参数为A:REF(C,3)则需要显示引用有特殊的修改
                    //这也导致了解析本地公式时，需要引用的参数名也需要修改
                    complieunit.SymTable.Remove(v.Name);
                    // Order is the 1-based slot in ParasList. Declaring N then M gives orders 1
                    // and 2; declaring N again writes its new definition over ParasList[0] and
                    // keeps order 1.
                    if (v.Order == -1) //此参数是初次声明
                    {
                        complieunit.ParasList.Add(v);
                        v.Order = complieunit.ParasList.Count;
                    }
                    else //此参数并非初次声明，则直接替换，但次序保持不变
                        complieunit.ParasList[v.Order - 1] = v;
                    // Re-added after the Remove above, so Add cannot fail on an existing key, and
                    // the new definition replaces any earlier one.
                    complieunit.SymTable.Add(v.Name, v);
                    if (lexer.CurrentToken.kind == TokenType.COMMA)
                    {
                        Expect(TokenType.COMMA);
                        next = true;
                    }
                    else if (lexer.CurrentToken.kind == TokenType.SEMI || lexer.CurrentToken.kind == TokenType.ENDFILE)
                    {
                        lexer.NextToken();
                        next = false;
                    }
                    else
                    {
                        errors.Error(lexer.CurrentToken.line, lexer.CurrentToken.col, "变量声明语法错误");
                        return new DeclareStatement();
                    }
                }
                else
                {
                    errors.Error(lexer.CurrentToken.line, lexer.CurrentToken.col, "错误的数组声明");
                    return new DeclareStatement();
                }
            } while (next);
            return new DeclareStatement();
        }

        private Statement whiledo_stmt()
        {
            // Parses WHILE condition DO statement; the condition must check as a single VAL, and
            // the retry was already turned off by stmt.
            WhileDoStatement t = new WhileDoStatement();
            Expect(TokenType.WHILE);
            int condition_lineNo = lexer.CurrentToken.line;
            int condition_colNo = lexer.CurrentToken.col;
            t.Condition = ParseExpression();
            Value_Type condition_ExpressionValueType = checkExpressionValueType(t.Condition, condition_lineNo, condition_colNo);
            if (condition_ExpressionValueType != Value_Type.VAL)
            {
                errors.Error(condition_lineNo, condition_colNo, "WHILE条件只能为单值");
            }
            Expect(TokenType.DO);
            t.LoopStatement = stmt();
            return t;
        }

        private Statement assign_output_stmt()
        {
            // Peeks one token past the identifier without consuming it, so the choice below does
            // not move the lexer.
            lexer.StartPeek();
            Token next = lexer.Peek();
            string currentToken = lexer.CurrentToken.val;
            bool isPresetVariable = false;
            // Parameters are read-only inside formulas; the retry is also turned off, and stmts
            // skips the null return while the error stays recorded.
            if (complieunit.SymTable.ContainsKey(currentToken)
                && complieunit.SymTable[currentToken].VarType == VarType.PARA)
            {
                errors.Error(lexer.CurrentToken.line, lexer.CurrentToken.col, "参数不可作为变量名!");
                needParseExpStmt = false;
                return null;
            }
            // Names declared as arrays always go to assign_stmt, which also accepts the OUTPUT
            // token as its assignment sign.
            if (complieunit.SymTable.ContainsKey(currentToken))
            {
                if (complieunit.SymTable[currentToken].ValueType == Value_Type.STR_ARRAY
                    || complieunit.SymTable[currentToken].ValueType == Value_Type.VAL_INDEX)
                {
                    isPresetVariable = true;
                }
            }
            // := or [ means assignment, the OUTPUT token means a named output, and anything else
            // is an error with the retry still enabled, so stmt re-reads the statement as an
            // expression.
            if (next.kind == TokenType.ASSIGN || next.kind == TokenType.LIDX || isPresetVariable)
            {
                return assign_stmt();
            }
            else if (next.kind == TokenType.OUTPUT)
                return output_stmt();
            else
            {
                errors.Error(lexer.CurrentToken.line, lexer.CurrentToken.col, "无效的语句开始!");
                return null;
            }
        }
        //完成
        private Statement output_stmt()
        {
            // Parses NAME OUTPUT expression [, options]; and registers NAME as an output line in
            // the symbol table, the output list and the painting-element list.
            string outputToken = lexer.CurrentToken.val;
            OutputLines output = new OutputLines();
            output.Name = outputToken;
            output.VarType = VarType.OUT;
            PaintingOptions po = null;
            // An existing entry is removed before the output is added under the same key. A
            // variable is turned into an output; a parameter or an earlier output of the same name
            // is an error. Example: X:=1; followed by X: gives no error, but a second X: output
            // does.
            if (complieunit.SymTable.ContainsKey(outputToken))
            {
                Variables v = complieunit.SymTable[outputToken];
                complieunit.SymTable.Remove(outputToken);
                if (v.VarType == VarType.PARA)
                {
                    errors.Error(lexer.CurrentToken.line, lexer.CurrentToken.col, "参数不可以作为变量名");
                }
                else if (v.VarType == VarType.VAR)
                {
                    v.VarType = VarType.OUT;
                }
                else if (v.VarType == VarType.OUT)
                {
                    errors.Error(lexer.CurrentToken.line, lexer.CurrentToken.col, "重复输出同名!");
                }
                output.VarType = v.VarType;
            }
            OutputStatement t = new OutputStatement();
            t.OutputToken = lexer.CurrentToken.val;
            int lineOfExp = lexer.CurrentToken.line;
            int colOfExp = lexer.CurrentToken.col;
            Expect(TokenType.ID);
            // The OUTPUT token commits to this form, so later errors are not retried as an
            // expression.
            if (lexer.CurrentToken.kind == TokenType.OUTPUT)
                needParseExpStmt = false;
            Expect(TokenType.OUTPUT);

            // Registered before the expression is parsed, so idx accepts the output's own name
            // inside its expression, and the line takes its place in both lists ahead of any
            // painting element the expression adds.
            complieunit.SymTable.Add(outputToken, output);
            complieunit.PaintingElements.Add(output);            //将它加到画图元素列表
            complieunit.OutputList.Add(output);                  //将它加到输出列表
            t.AssignExpression = ParseExpression();
            if (lexer.CurrentToken.kind == TokenType.COMMA)
            {
                // BeginPosition is recorded only when options follow; EndPosition is always set at
                // the semicolon.
                output.BeginPosition = lexer.CurrentToken.Location;
                Expect(TokenType.COMMA);
                po = parseDrawingOptions();
                // A null result means parseDrawingOptions found an empty option token, so defaults
                // are used instead.
                if (po == null)
                    GenerateOutputProperties(output);
                else
                {
                    output.LineColor = po.PaintingColor;
                    output.LineStyle = po.Style;
                    output.NoAxis = po.NoAxis;
                    output.Offset = po.Shift;
                    output.Precision = po.Precision;
                    output.Width = po.LineWidth;
                }
            }
            else
                GenerateOutputProperties(output);
            if (t.AssignExpression is FunExpression)
            {
                FunExpression fe = t.AssignExpression as FunExpression;
                // A painting call assigned to a named output also gets its own element after the
                // output line, built from the same options; the statement Id indexes that element
                // in PaintingElements.
                if (fe != null && Globals.FunctionsDefList[fe.FUN].FunctionType == FUN_TYPE.PAINT_FUN)
                {
                    IPaintingElement element = parsePaintingElement(Globals.FunctionsDefList[fe.FUN], po);
                    complieunit.PaintingElements.Add(element);
                    t.Id = complieunit.PaintingElements.Count;
                }
            }
            output.EndPosition = lexer.CurrentToken.Location;
            Expect(TokenType.SEMI);
            //任何未知的变量的类型有初值时，改成已知类型
            output.ValueType = checkExpressionValueType(t.AssignExpression, lineOfExp, colOfExp);
            return t;
        }
        //完成
        private PaintingOptions parseDrawingOptions()
        {
            // Reads comma-separated option tokens after an output or painting call, each a single
            // token recognised by its text, until the token after an option is not a comma. It
            // returns null only when an option token has no text.
            PaintingOptions po = new PaintingOptions();
            bool next;
            do
            {
                string tok = lexer.CurrentToken.val;
                int lineOfOption = lexer.CurrentToken.line;
                int colOfOption = lexer.CurrentToken.col;
                // A comma, semicolon or end of file in option position is passed over without
                // reading an option, so an empty slot such as a trailing comma is allowed.
                if (lexer.CurrentToken.kind != TokenType.COMMA
                    && lexer.CurrentToken.kind != TokenType.SEMI
                    && lexer.CurrentToken.kind != TokenType.ENDFILE)
                {
                    if (tok == null || tok == "")
                    {
                        errors.Error(lexer.CurrentToken.line, lexer.CurrentToken.col, "语法错误");
                        return null;
                    }
                    // The first option token draws one default color; a COLOR option anywhere in
                    // the list then replaces it.
                    if (po.PaintingColor == System.Drawing.Color.Empty) po.PaintingColor = ColorSelection.GetColor();
                    // Listed style names map through the switch; any other listed name is parsed
                    // as a LineStyle enum name ignoring case, and a failed parse gives NONE.
                    if (ContainByLineStyleList(tok))
                    {
                        try
                        {
                            switch (tok)
                            {
                                case "小圆圈线":
                                    po.Style = LineStyle.CIRCLE;
                                    break;
                                case "彩色棒状线":
                                    po.Style = LineStyle.COLORSTICK;
                                    break;
                                case "长虚线":
                                    po.Style = LineStyle.DASH;
                                    break;
                                case "短虚线":
                                    po.Style = LineStyle.SHORTDASH;
                                    break;
                                case "长短虚线":
                                    po.Style = LineStyle.DOT;
                                    break;
                                case "点状线":
                                    po.Style = LineStyle.LINE;
                                    break;
                                case "棒状指标线":
                                    po.Style = LineStyle.CROSSDOT;
                                    break;
                                case "棒状线":
                                    po.Style = LineStyle.THICK_SOLID_LINE;
                                    break;
                                case "成交量柱状线":
                                    po.Style = LineStyle.VOLSTICK;
                                    break;
                                default:
                                    po.Style = (LineStyle)Enum.Parse(typeof(LineStyle), tok, true);
                                    break;
                            }
                        }
                        catch
                        {
                            po.Style = LineStyle.NONE;
                        }
                    }
                    else if (tok.StartsWith("COLOR", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // An unknown color yields Color.Empty, which is reported as an error and
                        // still stored.
                        System.Drawing.Color color = Util.GetColorByString(tok);
                        if (color == System.Drawing.Color.Empty)//不是预定义颜色
                            errors.Error(lexer.CurrentToken.line, lexer.CurrentToken.col, "颜色值错误");

                        po.PaintingColor = color;
                    }
                    else if (tok.StartsWith("LINETHICK", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // LINETHICK alone gives width 0; a suffix is read as a base-10 integer,
                        // keeps the default 2 if it does not parse, and values above 8 reset to 2.
                        // LINETHICK3 gives 3 and LINETHICK9 gives 2.
                        if (tok.Length == 9)
                        {
                            po.LineWidth = 0;//THICK=LINETHICK0
                        }
                        else
                        {
                            int w = 2;
                            try
                            {
                                w = Convert.ToInt32(tok.Substring(9), 10);
                            }
                            catch { }
                            if (w > 8) w = 2;
                            po.LineWidth = w;
                        }
                    }
                    else if (tok.StartsWith("PRECISION", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // PRECISION alone gives 0; a suffix outside 0 to 7 becomes 7, and an
                        // unparsable suffix keeps 2. PRECISION3 gives 3 and PRECISION9 gives 7.
                        if (tok.Length == 9)
                        {
                            po.Precision = 0;
                        }
                        else
                        {
                            int w = 2;
                            try
                            {
                                w = Convert.ToInt32(tok.Substring(9), 10);
                            }
                            catch { }
                            if (w > 7 || w < 0) w = 7;
                            po.Precision = w;
                        }
                    }
                    else if (tok.StartsWith("SHIFT", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // SHIFT alone gives 0; the suffix is capped at 255, and an unparsable
                        // suffix gives 0.
                        if (tok.Length == 5)
                        {
                            po.Shift = 0;
                        }
                        else
                        {
                            int w = 0;
                            try
                            {
                                w = Convert.ToInt32(tok.Substring(5), 10);
                            }
                            catch { }
                            w = w <= 255 ? w : 255;
                            po.Shift = w;
                        }
                    }
                    else if (tok.StartsWith("ALIGN", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // ALIGN takes a suffix from 0 to 5; anything outside that range or
                        // unparsable gives 0.
                        if (tok.Length == 5)
                        {
                            po.Align = 0;
                        }
                        else
                        {
                            int w = 0;
                            try
                            {
                                w = Convert.ToInt32(tok.Substring(5), 10);
                            }
                            catch { }
                            w = (w <= 5 && w >= 0) ? w : 0;
                            po.Align = w;
                        }
                    }
                    else if (tok.StartsWith("PXDN", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // PXDN and PXUP take 0 to 127 and share PxOffset, PXDN storing the value
                        // negated, so the last one in the list wins: PXDN10 gives -10 and PXUP10
                        // gives 10.
                        if (tok.Length == 4)
                        {
                            po.PxOffset = 0;
                        }
                        else
                        {
                            int w = 0;
                            try
                            {
                                w = Convert.ToInt32(tok.Substring(4), 10);
                            }
                            catch { }
                            w = (w <= 127 && w >= 0) ? w : 0;
                            po.PxOffset = -w;
                        }
                    }
                    else if (tok.StartsWith("PXUP", StringComparison.CurrentCultureIgnoreCase))
                    {
                        if (tok.Length == 4)
                        {
                            po.PxOffset = 0;
                        }
                        else
                        {
                            int w = 0;
                            try
                            {
                                w = Convert.ToInt32(tok.Substring(4), 10);
                            }
                            catch { }
                            w = (w <= 127 && w >= 0) ? w : 0;
                            po.PxOffset = w;
                        }
                    }
                    else if (tok == "TFILTER")
                    {
                        po.TFILTER = true;
                    }
                    else if (tok == "NOAXIS")
                    {
                        po.NoAxis = true;
                    }
                    else
                        errors.Error(lineOfOption, colOfOption, String.Format("错误的线型设置函数: {0}", tok));

                    lexer.NextToken();
                }
                
                // A comma after an option continues the list; any other token ends it and is left
                // for the caller, which usually expects a semicolon.
                if (lexer.CurrentToken.kind == TokenType.COMMA)
                {
                    Expect(TokenType.COMMA);
                    next = true;
                }
                else
                {
                    next = false;
                }
            } while (next);
            return po;
        }

        private void GenerateOutputProperties(OutputLines output)
        {
            // Defaults for outputs without options: next color in sequence, style NONE, axis
            // shown, offset 0, precision 2, width 1. Each call uses up one color.
            output.LineColor = ColorSelection.GetColor();
            output.LineStyle = LineStyle.NONE;
            output.NoAxis = false;
            output.Offset = 0;
            output.Precision = 2;
            output.Width = 1;
        }
        //完成
        private bool ContainByLineStyleList(string name)
        {
            // Exact, case-sensitive scan of the recognised style names, so a lowercase style name
            // is not treated as a style.
            for (int i = 0; i < CommonDefinition.LineStyleTokens.Length; i++)
                if (CommonDefinition.LineStyleTokens[i] == name)
                    return true;
            return false;
        }

        private Statement assign_stmt()
        {
            // Parses target[index] := expression [, options]; with := or the OUTPUT token as the
            // sign, declaring unknown names as variables first.
            string currentToken = lexer.CurrentToken.val;
            //保存lexer.CurrentToken.line 和 lexer.CurrentToken.col
            //供稍后的错误信息显示
            int lineOfExp = lexer.CurrentToken.line;
            int colOfExp =  lexer.CurrentToken.col;
            PaintingOptions po=null;
            Variables v;
            // An unknown name becomes a VAR entry before idx runs, so idx finds it defined;
            // assigning to a parameter is reported but parsing continues.
            if (!complieunit.SymTable.ContainsKey(lexer.CurrentToken.val))
            {
                v = new Variables();
                v.Name = currentToken;
                v.VarType = VarType.VAR;
                complieunit.SymTable.Add(v.Name, v);
            }
            else
            {
                v = complieunit.SymTable[currentToken];
                if (v.VarType == VarType.PARA)
                {
                    errors.Error(lexer.CurrentToken.line, lexer.CurrentToken.col, "参数不可以作为变量名");
                }
            }
            AssignStatement t = null;
            t = new AssignStatement();
            t.IDXExpression = (IDXExpression)idx();
            // Both signs commit to assignment, so errors after this point are not retried as an
            // expression.
            if (lexer.CurrentToken.kind == TokenType.OUTPUT || lexer.CurrentToken.kind == TokenType.ASSIGN)
            {
                needParseExpStmt = false;
                Expect(lexer.CurrentToken.kind);
            }
            else
            {
                errors.Error(lexer.CurrentToken.line, lexer.CurrentToken.col, "赋值符号错误");
                return t;
            }
            t.AssignExpression = ParseExpression();
            Value_Type assignExpressionType = checkExpressionValueType(t.AssignExpression, lineOfExp, colOfExp);
            // Only an unindexed assignment retypes the variable: A:=expr gives A the expression's
            // type, while ARR[1]:=5 leaves ARR's declared array type.
            if (t.IDXExpression.TimeOffset == null || t.IDXExpression.TimeOffset == Expression.Null)
            {
                v.ValueType = assignExpressionType;
            }
            t.IDXExpression.ExpValueType = assignExpressionType;
            // Options here are only used by a painting function call; a plain expression parses
            // them and keeps no line properties.
            if (lexer.CurrentToken.kind == TokenType.COMMA)
            {
                Expect(TokenType.COMMA);
                po = parseDrawingOptions();
            }
            if (t.AssignExpression is FunExpression)
            {
                FunExpression fe = t.AssignExpression as FunExpression;
                if (fe != null && Globals.FunctionsDefList[fe.FUN].FunctionType == FUN_TYPE.PAINT_FUN)
                {
                    IPaintingElement element = parsePaintingElement(Globals.FunctionsDefList[fe.FUN], po);
                    complieunit.PaintingElements.Add(element);
                    t.Id = complieunit.PaintingElements.Count;
                }
            }
            Expect(TokenType.SEMI);
            return t;
        }
        //完成
        private Statement break_stmt()
        {
            // Keeps the BREAK token in the statement, then requires a semicolon directly after it.
            BreakStatement t = null;
            t = new BreakStatement(lexer.CurrentToken);
            Expect(TokenType.BREAK);
            Expect(TokenType.SEMI);
            return t;
        }
        
        //完成
        private Statement continue_stmt()
        {
            // Keeps the CONTINUE token in the statement, then requires a semicolon directly after
            // it.
            ContinueStatement t = null;
            t = new ContinueStatement(lexer.CurrentToken);
            Expect(TokenType.CONTINUE);
            Expect(TokenType.SEMI);
            return t;
        }
        //完成
        public override Expression ParseExpression()
        {
            // Top of the precedence chain: OR binds loosest, then AND, NOT, equality, relational,
            // additive and multiplicative, with factor at the bottom. Each binary level loops, so
            // operators group to the left: A OR B AND C gives OR(A, AND(B, C)) and A-B-C gives
            // (A-B)-C.
            Expression t = null;
            t = or_exp();
            while (lexer.CurrentToken.kind == TokenType.OR)
            {
                OpExpression p = new OpExpression();
                p.OpType = TokenType.OR;
                Expect(TokenType.OR);
                if (p != null)
                {
                    p.Left = t;
                    p.Right = or_exp();
                    t = p;
                }
            }
            return t;
        }
        //完成
        private Expression or_exp()
        {
            // Builds left-leaning AND nodes over and_exp operands.
            Expression t = null;
            t = and_exp();
            while (lexer.CurrentToken.kind == TokenType.AND)
            {
                OpExpression p = new OpExpression();
                p.OpType = TokenType.AND;
                Expect(TokenType.AND);
                if (p != null)
                {
                    p.Left = t;
                    p.Right = and_exp();
                    t = p;
                }
            }
            return t;
        }
        //完成
        private Expression and_exp()
        {
            Expression t = null;
            // NOT must be followed by a parenthesized full expression; the node has only a Right
            // operand, which checkExpressionValueType relies on.
            if (lexer.CurrentToken.kind == TokenType.NOT)
            {
                OpExpression p = new OpExpression();
                p.OpType = TokenType.NOT;
                Expect(TokenType.NOT);
                Expect(TokenType.LPAREN);
                if (p != null)
                {
                    t = ParseExpression();
                    p.Right = t;
                    t = p;
                }
                Expect(TokenType.RPAREN);
            }
            else
                t = not_exp();
            return t;
        }
        //完成
        private Expression not_exp()
        {
            Expression t = null;
            t = equal_exp();
            // Equality and inequality share one level, with OpType copied from the token kind.
            while (lexer.CurrentToken.kind == TokenType.EQ || lexer.CurrentToken.kind == TokenType.NEQ)
            {
                OpExpression p = new OpExpression();
                if (p != null)
                {
                    p.OpType = lexer.CurrentToken.kind;
                    p.Left = t;
                }
                lexer.NextToken();
                p.Right = equal_exp();
                t = p;
            }
            return t;
        }
        //完成
        private Expression equal_exp()
        {
            Expression t = simple_exp();
            // The four relational operators bind tighter than equality, so A<B=C<D compares two
            // comparisons.
            while (lexer.CurrentToken.kind == TokenType.LT || lexer.CurrentToken.kind == TokenType.GT ||
                lexer.CurrentToken.kind == TokenType.GTEQ || lexer.CurrentToken.kind == TokenType.LTEQ)
            {
                OpExpression p = new OpExpression();
                if (p != null)
                {
                    p.OpType = lexer.CurrentToken.kind;
                    p.Left = t;
                }
                lexer.NextToken();
                p.Right = simple_exp();
                t = p;
            }
            return t;
        }
        //完成
        private Expression simple_exp()
        {
            Expression t = null;
            t = term();
            // Additive operators loop over terms; unary signs are handled in factor, not here.
            while (lexer.CurrentToken.kind == TokenType.PLUS || lexer.CurrentToken.kind == TokenType.MINUS)
            {
                OpExpression p = new OpExpression();
                if (p != null)
                {
                    p.OpType = lexer.CurrentToken.kind;
                    p.Left = t;
                }
                lexer.NextToken();
                p.Right = term();
                t = p;
            }
            return t;
        }
        //完成
        private Expression term()
        {
            Expression t = null;
            t = factor();
            // Multiplication and division loop over factors, binding tighter than addition.
            while (lexer.CurrentToken.kind == TokenType.MUL || lexer.CurrentToken.kind == TokenType.DIV)
            {
                OpExpression p = new OpExpression();
                if (p != null)
                {
                    p.OpType = lexer.CurrentToken.kind;
                    p.Left = t;
                }
                lexer.NextToken();
                p.Right = factor();
                t = p;
            }
            return t;
        }
        //完成
        private Expression factor()
        {
            Expression t = null;
            // An IF token in expression position is rewritten in place to a FUNNAME named IF, so
            // IF(c, a, b) is parsed as an ordinary function call.
            if (lexer.CurrentToken.kind == TokenType.IF)
            {
                lexer.CurrentToken.kind = TokenType.FUNNAME;
                lexer.CurrentToken.val = "IF";
                lexer.CurrentToken.literalValue = "IF";
            }
            switch (lexer.CurrentToken.kind)
            {
                case TokenType.FUNNAME:
                    t = fun();
                    break;
                case TokenType.ID:
                    t = idx();
                    break;
                case TokenType.LPAREN:
                    Expect(TokenType.LPAREN);
                    t = ParseExpression();
                    Expect(TokenType.RPAREN);
                    break;
                case TokenType.NUM:
                    t = number();
                    lexer.NextToken();
                    break;
                // Unary minus becomes 0 minus the operand; because factor recurses, -A*B parses as
                // (0-A)*B.
                case TokenType.MINUS:
                    lexer.NextToken();
                    t = factor();
                    OpExpression p = new OpExpression();
                    ConstExpression q = new ConstExpression();
                    q.Const.num = 0;
                    q.Const.val = string.Empty;
                    q.ExpValueType = Value_Type.VAL;
                    p.Left = q;
                    p.OpType = TokenType.MINUS;
                    p.Right = t;
                    t = p;
                    break;
                // Unary plus has no node; the operand is returned as it is.
                case TokenType.PLUS:
                    lexer.NextToken();
                    t = factor();
                    break;
                // String constants carry NaN as their number and type STR.
                case TokenType.STRING://字符串不允许进行操作
                    ConstExpression s = new ConstExpression();
                    ConstValue cv = new ConstValue();
                    cv.val = lexer.CurrentToken.val;
                    cv.num = Single.NaN;
                    s.Const = cv;
                    t = s;
                    s.ExpValueType = Value_Type.STR;
                    lexer.NextToken();
                    break;
                case TokenType.INVOKESTRING:
                    t = invokeString();
                    break;
                default:
                    // An unexpected token is reported and skipped, and null is returned, so
                    // callers may receive a null operand.
                    errors.Error(lexer.CurrentToken.line, lexer.CurrentToken.col, "语法错误");
                    lexer.NextToken();
                    break;
            }
            return t;
        }
        //完成
        private Expression invokeString()
        {
            // An invoke-string reference always types as VAL_ARRAY; its optional parenthesized
            // arguments are parsed before the string is validated by checkInvokeString.
            InvokeStringExpression invokeExp = new InvokeStringExpression();
            invokeExp.InvokeToken = lexer.CurrentToken.val;
            int row = lexer.CurrentToken.line;
            int col = lexer.CurrentToken.col;
            invokeExp.ExpValueType = Value_Type.VAL_ARRAY;
            lexer.NextToken();
            if (lexer.CurrentToken.kind == TokenType.LPAREN)
            {
                Expect(TokenType.LPAREN);
                invokeExp.ParamList = param();
                // The token after the arguments is consumed whether or not it is a closing
                // parenthesis, after reporting when it is not.
                if (lexer.CurrentToken.kind != TokenType.RPAREN)
                    errors.Error(lexer.CurrentToken.line, lexer.CurrentToken.col, "输入参数有误!");
                Expect(lexer.CurrentToken.kind);
            }
            else
                invokeExp.ParamList = null;
            checkInvokeString(invokeExp, row, col);
            return invokeExp;
        }
        //完成
        private Expression idx()
        {
            // Parses a name with an optional [index]; a one-token peek decides which branch
            // applies without consuming anything.
            lexer.StartPeek();
            Token t = lexer.Peek();
            if (t.kind == TokenType.LIDX)
            {
                string idOrFun = lexer.CurrentToken.val;
                // An indexed name must already be declared and must not be a scalar VAL or STR.
                if (!complieunit.SymTable.ContainsKey(idOrFun))
                {
                    errors.Error(lexer.CurrentToken.line, lexer.CurrentToken.col, String.Format("未定义的变量或参数 {0}", idOrFun));
                    return null;
                }
                else if (complieunit.SymTable[idOrFun].ValueType == Value_Type.VAL || complieunit.SymTable[idOrFun].ValueType == Value_Type.STR)
                {
                    errors.Error(lexer.CurrentToken.line, lexer.CurrentToken.col, "单值变量不能有下标!");
                    return null;
                }
                IDXExpression exp = new IDXExpression();
                exp.ExpValueType = complieunit.SymTable[idOrFun].ValueType;
                exp.IDX = lexer.CurrentToken.val;
                int lineOfExp = lexer.CurrentToken.line;
                int colOfExp = lexer.CurrentToken.col;
                lexer.NextToken();
                Expect(TokenType.LIDX);
                exp.TimeOffset = ParseExpression();
                // An index picks one element, so the type narrows: ARR[2] with ARR as VAL_INDEX or
                // VAL_ARRAY checks as VAL, and with ARR as STR_ARRAY as STR.
                if (exp.TimeOffset != null && exp.TimeOffset != Expression.Null)
                {
                    //如果表达式带有下标索引值则一定是单值
                    switch (exp.ExpValueType)
                    {
                        case Value_Type.VAL_ARRAY:
                        case Value_Type.VAL_INDEX:
                            exp.ExpValueType = Value_Type.VAL; break;
                        case Value_Type.STR_ARRAY:
                            exp.ExpValueType = Value_Type.STR; break;
                        default:
                            errors.Error(lineOfExp, colOfExp, "该变量不允许有下标值"); break;
                    }
                }
                Expect(TokenType.RIDX);
                return exp;
            }
            else
            {
                string idOrFun = lexer.CurrentToken.val;
                if (!complieunit.SymTable.ContainsKey(idOrFun))
                {
                    // For an undefined name, a second peek chooses the wording: a following
                    // parenthesis is reported as an undefined function, otherwise as an undefined
                    // variable or parameter.
                    lexer.StartPeek();
                    Token nextt = lexer.Peek();
                    if (nextt.kind == TokenType.LPAREN)
                    {
                        errors.Error(lexer.CurrentToken.line, lexer.CurrentToken.col, String.Format("未定义的函数 {0}!", idOrFun));
                    }
                    else
                    {
                        errors.Error(lexer.CurrentToken.line, lexer.CurrentToken.col, String.Format("未定义的变量或参数 {0}", idOrFun));
                    }
                    return null;
                }
                else
                {
                    IDXExpression exp = new IDXExpression();
                    exp.IDX = lexer.CurrentToken.val;
                    // A plain reference uses Expression.Null as its index, which assign_stmt reads
                    // as an unindexed target.
                    exp.TimeOffset = Expression.Null;
                    exp.ExpValueType = complieunit.SymTable[idOrFun].ValueType;
                    lexer.NextToken();
                    return exp;
                }
            }
        }
        //完成
        private Expression colorExpression()
        {
            ColorExpression exp = new ColorExpression();
            exp.ColorExp = lexer.CurrentToken.val;
            exp.ExpValueType = Value_Type.COLOR;
            lexer.NextToken();
            return exp;
        }
        //完成
        private Expression fun()
        {
            // Parses a function name with an optional parenthesized argument list and validates it
            // through checkExpressionValueType, whose result is not used here.
            Expression t = null;
            FunExpression fe = new FunExpression();
            fe.FUN = lexer.CurrentToken.val;
            int lineOfExp = lexer.CurrentToken.line;
            int colOfExp = lexer.CurrentToken.col;
            lexer.NextToken();
            if (lexer.CurrentToken.kind == TokenType.LPAREN)
            {
                Expect(TokenType.LPAREN);
                fe.ParamList = param();
                t = fe;
                // The token after the arguments is consumed even when it is not a closing
                // parenthesis, after reporting the mismatch.
                if (lexer.CurrentToken.kind != TokenType.RPAREN)
                    errors.Error(lexer.CurrentToken.line, lexer.CurrentToken.col, "输入参数有误或者括号不配对");
                Expect(lexer.CurrentToken.kind);
            }
            else//没有括号时的情况是一个变量
            {
                //保留字不可以作为变量名
                switch (lexer.CurrentToken.kind)
                {
                    // A function name used without parentheses stands as a value, but if an
                    // assignment sign or the OUTPUT token follows, it is being used as a target
                    // name, which is reported, and null is returned.
                    case TokenType.OUTPUT:
                    case TokenType.ASSIGN:
                        {
                            errors.Error(lexer.CurrentToken.line, lexer.CurrentToken.col, "保留字不可作为变量名");
                            break;
                        }
                    default:
                        t = fe;
                        break;
                }

            }
            checkExpressionValueType(fe, lineOfExp, colOfExp);
            return t;
        }
        //完成
        private Expression number()
        {
            // A NUM token becomes a VAL constant with an empty string part; MINUS followed by NUM
            // gives the negated constant, and factor consumes the NUM after this returns.
            ConstExpression t = null;
            switch (lexer.CurrentToken.kind)
            {
                case TokenType.NUM:
                    t = new ConstExpression();
                    ConstValue constvalue = new ConstValue();
                    constvalue.num = (float)lexer.CurrentToken.literalValue;
                    constvalue.val = string.Empty;
                    t.ExpValueType = Value_Type.VAL;
                    t.Const = constvalue;
                    break;
                case TokenType.MINUS:
                    Expect(TokenType.MINUS);
                    if (lexer.CurrentToken.kind == TokenType.NUM)
                    {
                        t = new ConstExpression();
                        ConstValue constvalue2 = new ConstValue();
                        float temp = (float)lexer.CurrentToken.literalValue;
                        temp = -temp;
                        constvalue2.num = temp;
                        constvalue2.val = string.Empty;
                        t.ExpValueType = Value_Type.VAL;
                        t.Const = constvalue2;
                    }
                    else
                    {
                        SynErr(TokenType.NUM);
                    }
                    break;
            }
            return t;
        }
        //没有逗号也可以是一个参数
        private Expression[] param()
        {
            // Reads comma-separated expressions, chains them through Sibling with Expression.Null
            // as terminator, then copies the chain into an array. F(A, B, C) yields three
            // elements; null results are left out of the chain, and no elements gives null.
            Expression l = null;
            Expression p = null;
            Expression q = null;
            l = ParseExpression();
            p = l;
            while (lexer.CurrentToken.kind == TokenType.COMMA)
            {
                Expect(TokenType.COMMA);
                q = ParseExpression();
                if (q != null)
                {
                    q.Sibling = Expression.Null;
                    p.Sibling = q;
                    p = q;
                }
            }
            List<Expression> exprs = new List<Expression>();
            for (; l != null && l != Expression.Null; l = (Expression)l.Sibling)
            {
                exprs.Add(l);
            }
            if (exprs.Count == 0) return null;
            else return exprs.ToArray();
        }
        //检查交易品种之间的引用合法行
        private bool checkInvokeString(InvokeStringExpression invoke, int line, int col)
        {
            // Classifies the reference by its marks in a fixed order, sets InvokeType and runs the
            // matching check. $ is tested first, so any string containing $ is treated as a dollar
            // reference whatever else it contains.
            string s = invoke.InvokeToken;
            //含$ sample:STK00001$OPEN
            if (s.Contains("$"))
            {
                invoke.InvokeType = InvokeStringType.WITHDOLLAR;
                return checkDollarMark(invoke, line, col);
            }//含. # sample:STK000001.TECHIND1#
            else if (s.Contains(".") && s.Contains("#"))
            {
                invoke.InvokeType = InvokeStringType.WITHDOT_AND_POUND;
                return checkPoundAndDotMark(invoke, line, col);
            }//含. sample: TECHIND1.TECHIND2
            else if (s.Contains(".") && !s.Contains("#"))
            {
                invoke.InvokeType = InvokeStringType.WITHDOT;
                return checkDotMark(invoke, line, col);
            }//含# sample: TECHIND1#
            else if (!s.Contains(".") && s.Contains("#"))
            {
                invoke.InvokeType = InvokeStringType.WITHPOUND;
                return checkPoundMark(invoke, line, col);
            } //只有字符串 sample:STK000001
            else if (!s.Contains(".") && !s.Contains("#"))
            {
                return checkNothingMark(invoke, line, col, ref invoke.InvokeType);
            }

            return true;
        }
        //检查$的合法性，如BANK00001$VOL，其中VOL是Ref的合法参数之一，并且注意大小写问题
        private bool checkDollarMark(InvokeStringExpression invoke, int line, int col)
        {
            // Splitting on $ must give exactly two non-empty parts, the second one of six field
            // names matched case-sensitively, and such a reference takes no arguments.
            string s = invoke.InvokeToken;
            string[] divinfos = s.Split('$');
            if (divinfos.Length != 2 || divinfos[1] == "" || divinfos[0] == "")
            {
                errors.Error(line, col, "$号引用错误");
                return false;
            }
            switch (divinfos[1])
            {
                case "CLOSE":
                case "OPEN":
                case "LOW":
                case "HIGH":
                case "AMOUNT":
                case "VOL":
                    break;
                default:
                    errors.Error(line, col, "$号引用数据类型错误");
                    return false;
            }
            if (invoke.ParamList != null)
            {
                errors.Error(line, col, "$号引用数据不允许带参数");
                return false;
            }
            //具体检查数据是否存在，由于目前的参数限制，这里只有可能引用收盘开盘高盘大盘
            return true;
        }
        //检查结合体的合法性，如STK000001.TECHIND1#五分钟
        private bool checkPoundAndDotMark(InvokeStringExpression invoke, int line, int col)
        {
            // A.B#DAY splits on the dot into A and B#DAY, then on # into B and DAY. When
            // Signal.CheckInvokeString is set, A must be a Global_SymTable key whose table has B
            // as an output; the period must be one of the fixed names.
            string s = invoke.InvokeToken;
            string[] divinfos = s.Split('.');
            if (divinfos.Length != 2 || divinfos[1] == "" || divinfos[0] == "")
            {
                errors.Error(line, col, ".号引用错误");
                return false;
            }
            if (!divinfos[1].Contains("#"))
            {
                errors.Error(line, col, "#号引用错误");
                return false;
            }
            string[] subempty = divinfos[1].Split('#');
            //不能有#也不能有THIS等等
            if (subempty.Length != 2 || subempty[1] == "" || subempty[0] == "")
            {
                errors.Error(line, col, "#号引用错误");
                return false;
            }
            //检查字符串是否引用的交易品种是否存在，当且仅当非指标计算服务器运行时检查
            if (Signal.CheckInvokeString)
            {
                if (!Globals.Global_SymTable.ContainsKey(divinfos[0]) ||
                !Globals.Global_SymTable[divinfos[0]].SymTable.ContainsKey(subempty[0])
                || Globals.Global_SymTable[divinfos[0]].SymTable[subempty[0]].VarType != VarType.OUT
                )
                {
                    errors.Error(line, col, "引用的指标不存在");
                    return false;
                }
            }
            switch (subempty[1])
            {
                case "MIN1":
                case "MIN5":
                case "MIN15":
                case "MIN30":
                case "MIN60":
                case "DAY":
                case "WEEK":
                case "MONTH":
                case "YEAR":
                    break;
                default:
                    errors.Error(line, col, "#号引用周期错误");
                    return false;
            }

            return true;
        }
        //在本交易里计算指标，只需检查#的合法性即可
        private bool checkPoundMark(InvokeStringExpression invoke, int line, int col)
        {
            // B#MIN5 splits into B and MIN5; when checking is on, B only has to be a
            // Global_SymTable key, and the period comes from the same fixed list.
            string s = invoke.InvokeToken;
            string[] subempty = s.Split('#');
            if (subempty.Length != 2 || subempty[1] == "" || subempty[0] == "")
            {
                errors.Error(line, col, "#号引用错误");
                return false;
            }
            //检查字符串是否引用的交易品种是否存在
            if (Signal.CheckInvokeString && !Globals.Global_SymTable.ContainsKey(subempty[0]))
            {
                errors.Error(line, col, "引用的指标不存在");
                return false;
            }
            switch (subempty[1])
            {
                case "MIN1":
                case "MIN5":
                case "MIN15":
                case "MIN30":
                case "MIN60":
                case "DAY":
                case "WEEK":
                case "MONTH":
                case "YEAR":
                    break;
                default:
                    errors.Error(line, col, "#号引用周期错误");
                    return false;
            }
            return true;
        }
        /// <summary>
        /// A.B requires, when checking is on, that A's table has B as an output line.
        /// </summary>
        private bool checkDotMark(InvokeStringExpression invoke, int line, int col)
        {
            string s = invoke.InvokeToken;
            string[] subempty = s.Split('.');
            if (subempty.Length != 2 || subempty[1] == "" || subempty[0] == "")
            {
                errors.Error(line, col, ".号引用错误");
                return false;
            }
            if (Signal.CheckInvokeString)
            {
                if (!Globals.Global_SymTable.ContainsKey(subempty[0])
                    || !Globals.Global_SymTable[subempty[0]].SymTable.ContainsKey(subempty[1])
                    || Globals.Global_SymTable[subempty[0]].SymTable[subempty[1]].VarType != VarType.OUT)
                {
                    errors.Error(line, col, "引用的指标不存在");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Sets the reference kind through the ref argument; when checking is on, the name must be
        /// in Global_SymTable or OtherIndexDataSource.
        /// </summary>
        private bool checkNothingMark(InvokeStringExpression invoke, int line, int col, ref InvokeStringType type)
        {
            string s = invoke.InvokeToken;
            type = InvokeStringType.WITHNOTHING;
            //如果指标名包含在当前解析公式的指标内，则必然成立，否则必须符合不为空的条件，且是某指标
            if (Signal.CheckInvokeString && !Globals.Global_SymTable.ContainsKey(s)
                && !OtherIndexDataSource.ContainKey(s))
            {
                errors.Error(line, col, "引用的指标不存在");
                return false;
            }
            return true;
        }

        #region 检验表达式类型
        //完成
        private Value_Type checkExpressionValueType(Expression exp, int line, int col)
        {
            // Returns the value type of an expression, walking operator trees recursively and
            // storing the result on operator and function nodes. Leaf expressions return the type
            // set when they were built; invoke strings are always VAL_ARRAY.
            if (exp is VarExpression)
            {
                return exp.ExpValueType;
            }
            if (exp is ParaExpression)
            {
                return exp.ExpValueType;
            }
            if (exp is OpExpression)
            {
                OpExpression oe = (OpExpression)exp;
                Value_Type tp2 = checkExpressionValueType(oe.Right, line, col);
                //NOT的左值为空，此时不再检测左值
                //逻辑非只能作用于数值
                if (oe.OpType == TokenType.NOT)
                {
                    // NOT accepts VAL or VAL_ARRAY and returns the operand's type without storing
                    // it on the node.
                    switch (tp2)
                    {
                        case Value_Type.VAL:
                        case Value_Type.VAL_ARRAY:
                            break;
                        default:
                            errors.Error(line, col, "错误的操作数类型");
                            break;
                    }
                    return tp2;
                }
                Value_Type tp1 = checkExpressionValueType(oe.Left, line, col);
                // The operator itself is not inspected, only the operand types: two VALs give VAL;
                // any mix of VAL and VAL_ARRAY, or two VAL_ARRAYs, gives VAL_ARRAY; two STRs give
                // STR. Example: a VAL_ARRAY compared with 0 is VAL_ARRAY.
                if (tp1 == Value_Type.VAL && tp2 == Value_Type.VAL)
                {
                    oe.ExpValueType = Value_Type.VAL;
                    return Value_Type.VAL;
                }
                else if (tp1 == Value_Type.VAL && tp2 == Value_Type.VAL_ARRAY ||
                    tp1 == Value_Type.VAL_ARRAY && tp2 == Value_Type.VAL)
                {
                    oe.ExpValueType = Value_Type.VAL_ARRAY;
                    return Value_Type.VAL_ARRAY;
                }//修改logical_and，logical_or，预留可以允许函数
                else if (tp1 == Value_Type.VAL_ARRAY && tp2 == Value_Type.VAL_ARRAY)
                {
                    oe.ExpValueType = Value_Type.VAL_ARRAY;
                    return Value_Type.VAL_ARRAY;
                }
                else if (tp1 == Value_Type.STR && tp2 == Value_Type.STR)
                {
                    //StockA=“ 000001”;
                    //StockB=“ 000002”;
                    //StockA等于StockB；          == !=之类的运算
                    oe.ExpValueType = Value_Type.STR;
                    return Value_Type.STR;
                }
                else
                {
                    // Every other pairing, including unindexed VAL_INDEX or STR_ARRAY operands,
                    // marks the node ERROR and returns the left type, so one error does not repeat
                    // up the tree as ERROR.
                    oe.ExpValueType = Value_Type.ERROR;
                    errors.Error(line, col, "错误的操作数类型");
                    return tp1;
                }
            }
            if (exp is ConstExpression)
            {
                return exp.ExpValueType;
            }
            if (exp is IDXExpression)
            {
                return exp.ExpValueType;
            }
            if (exp is InvokeStringExpression)
            {
                return Value_Type.VAL_ARRAY;
            }
            if (exp is FunExpression)
            {
                #region 检查类型
                FunExpression fe = (FunExpression)exp;
                // Argument types are checked first, so errors inside arguments are reported before
                // count errors.
                FUNC_DEF fdd = Globals.FunctionsDefList[fe.FUN];
                List<Value_Type> paramType = new List<Value_Type>();
                Expression[] ParamList = fe.ParamList;
                if (ParamList != null)
                {
                    for (int i = 0; i < ParamList.Length; i++)
                    {
                        paramType.Add(checkExpressionValueType(ParamList[i], line, col));
                    }
                }
                int countOfParam = ParamList != null ? ParamList.Length : 0;
                // Ordinary functions need exactly ParasNum arguments; ARRAY_FUN takes 1 or 3, and
                // PAINT_FUN is checked separately below, with its node typed ERROR because it
                // yields no value.
                if (fdd.ParasNum != countOfParam && fdd.FunctionType != FUN_TYPE.ARRAY_FUN && fdd.FunctionType != FUN_TYPE.PAINT_FUN)
                {
                    errors.Error(line, col, String.Format("{0} 错误的参数数量", fe.FUN));
                    return Value_Type.ERROR;
                }
                if (fdd.FunctionType == FUN_TYPE.ARRAY_FUN)
                {
                    if (countOfParam != 1 && countOfParam != 3)
                    {
                        errors.Error(line, col, String.Format("{0} 错误的参数数量", fe.FUN));
                        return Value_Type.ERROR;
                    }
                }
                if (fdd.FunctionType == FUN_TYPE.PAINT_FUN)
                {
                    fe.ExpValueType = Value_Type.ERROR;
                    if (countOfParam != fdd.ParasNum)
                    {
                        errors.Error(line, col, String.Format("{0} 错误的参数数量", fe.FUN));
                        return Value_Type.ERROR;
                    }
                }
                #endregion
                #region 特殊检查   函数使用MethodInfo调用，以达到插入函数实现的目的
                // A function with a registered check method gets its type from it; one without
                // falls through and returns ERROR. The method is invoked through a cached invoker
                // with the argument-type list first and the argument expressions second when it
                // takes two parameters.
                if (Globals.ParamCheckFunctions.ContainsKey(fdd.SpecifiedCheckFun))
                {
                    MethodInfo mi = Globals.ParamCheckFunctions[fdd.SpecifiedCheckFun];
                    FastInvokeHandler fi = Util.GetMethodInvoker(mi);
                    ParameterInfo[] paracount = mi.GetParameters();
                    object[] realparacount = new object[paracount.Length];
                    if (paracount != null && paracount.Length > 0)
                    {
                        realparacount[0] = paramType;
                        if (paracount.Length > 1)
                            realparacount[1] = ParamList;
                    }
                    object result = fi(null, realparacount);
                    try
                    {
                        // The result must be a CheckInfo; a failed cast reports an error at
                        // position 0, 0, and a reported hasError falls through to ERROR.
                        CheckInfo r = (CheckInfo)result;
                        if (r.hasError)
                            errors.Error(line, col, String.Format("{0} 错误的参数类型", fe.FUN));
                        else
                        {
                            fe.ExpValueType = r.type;
                            return r.type;
                        }
                    }
                    catch { errors.Error(0, 0, "未知错误"); return Value_Type.ERROR; }
                }
                #endregion
            }
            return Value_Type.ERROR;
        }
        #endregion

        #endregion
    }
}
