/*
 * Runs xUnit tests that drive the engine as a caller would. The tests compile with the statically
 * imported TestFormula helpers, register and evaluate by name through IAccessCoreFactory's
 * instance, and evaluate compiled units directly. The expected numbers rest on the ten daily bars
 * the tests evaluate on: closes 10, 11, 12, 11, 13, 14, 12, 15, 16, 15 and opens 9.5, 10, 11.5,
 * 12, 11, 13, 14, 12, 15.5, 16. The tests register names and toggle the static
 * Signal.CheckInvokeString, so indicator names stay distinct across tests and the flag is restored
 * in finally.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using BRITEZA.IDataProvision;
using BRITEZA.IndexCenterCore;
using BRITEZA.IndexCenterCore.Common;
using Xunit;
using static IndexCenterCore.Tests.TestFormula;

namespace IndexCenterCore.Tests
{
    /// <summary>
    /// One test for each thing a caller does, through the entry points a caller uses.
    /// </summary>
    public class CallerTests
    {
        [Fact]
        public void CompileGivesTreeSymbolsLinesParametersAndElements()
        {
            // LINETHICK2 sets Width 2, PRECISION3 sets Precision 3, SHIFT1 sets Offset 1 and
            // NOAXIS sets NoAxis. The INPUT line adds one parameter with default 12 and range 1 to
            // 100.
            IComplieUnit unit = Compile("INPUT:N(12,1,100);\nMA1:MA(C,N),COLORRED,LINETHICK2,PRECISION3,SHIFT1,NOAXIS;\nDRAWTEXT(C>O,H,'up');");

            Assert.NotNull(unit.TreeNode);
            Assert.Equal(VarType.OUT, unit.SymTable["MA1"].VarType);
            OutputLines line = Assert.Single(unit.OutputList);
            Assert.Equal("MA1", line.Name);
            Assert.Equal(Color.Red.ToArgb(), line.LineColor.ToArgb());
            Assert.Equal(new[] { 2, 3, 1 }, new[] { line.Width, line.Precision, line.Offset });
            Assert.True(line.NoAxis);
            Parameters n = Assert.Single(unit.ParasList);
            Assert.Equal("N", n.Name);
            Assert.Equal(new[] { 12f, 1f, 100f }, new[] { n.DefaultValue, n.MinValue, n.MaxValue });
            // The output line and the drawing appear in the element list in source order.
            Assert.Equal(new[] { PaintingElementType.Line, PaintingElementType.TEXT }, unit.PaintingElements.Select(e => e.ElementType));
        }

        [Fact]
        public void CompileErrorsCarryLineAndColumn()
        {
            IParser parser = Parse("A:C;\nB:C+XYZ;");

            ErrorItem first = parser.Errors.ErrorList[0];
            Assert.Equal(new[] { 2, 5 }, new[] { first.Line, first.Column });
            Assert.Null(parser.ComplieUnit.TreeNode);
            Assert.StartsWith("行 2列 5: 未定义的变量或参数 XYZ", parser.Errors.ToString());
        }

        [Fact]
        public void ParametersTakeGivenValues()
        {
            IParser parser = ParserFactory.CreateParser(SupportedLanguage.FS, new StringReader("INPUT:N(2,1,5);\nK:MA(C,N)+M;"));
            // Adds M from outside the formula text, with default 100 and range 0 to 1000.
            parser.AddParameter("M", 100, 0, 1000);
            parser.Parse();

            // Values are given in parameter order, M then N, and ParasInfo echoes them. Bar 4 is
            // the MA of closes 12, 11, 13 (bars 2 to 4) plus M = 0.
            IndexResultSet result = Evaluate(parser.ComplieUnit, new List<float> { 0, 3 });

            Assert.Equal(new[] { 0f, 3f }, result.ParasInfo);
            Assert.Equal((12 + 11 + 13) / 3f, result.Lines[0].CurrentValues[4], 4);
        }

        [Fact]
        public void IndicatorsAreRegisteredByName()
        {
            IAccessCore core = IAccessCoreFactory.GetInstance();
            string err;

            Assert.True(core.AddIndex("REG", Compile("R1:C;R2:O;"), out err));
            // A second add under an existing name fails with this message and leaves the first
            // registration in place.
            Assert.False(core.AddIndex("REG", Compile("X1:C;"), out err));
            Assert.Equal("同名指标已经存在!", err);
            Assert.Equal(new[] { "R1", "R2" }, core.GetOutputLines("REG").Select(l => l.Name));
            core.DeleteIndex("REG");
            // After deletion, both the line lookup and evaluation return null rather than
            // throwing.
            Assert.Null(core.GetOutputLines("REG"));
            Assert.Null(core.GetIdxResult(Stock, "REG", null, StockBonusType.NONE, DATA_TYPE.DAY, 0, 0, false));
        }

        [Fact]
        public void EvaluationByNameComputesTheLines()
        {
            IAccessCore core = IAccessCoreFactory.GetInstance();
            string err;
            Assert.True(core.AddIndex("MA5TEST", Compile("MA5:MA(CLOSE,5);"), out err));

            IndexResultSet result = core.GetIdxResult(Stock, "MA5TEST", null, StockBonusType.NONE, DATA_TYPE.DAY, 0, 0, false);

            float[] ma = result.Lines[0].CurrentValues;
            Assert.Equal(10, ma.Length);
            // MA(C,5) has no value until five bars exist, so bars 0 to 3 are NaN.
            Assert.True(float.IsNaN(ma[3]));
            Assert.Equal((10 + 11 + 12 + 11 + 13) / 5f, ma[4], 4);
            Assert.Equal((14 + 12 + 15 + 16 + 15) / 5f, ma[9], 4);
        }

        [Fact]
        public void EvaluationByUnitKeepsElementOrderAndAddsKLineWhenDrawing()
        {
            IComplieUnit unit = Compile("A:C;DRAWTEXT(C>12,H,'x');B:O;");
            IAccessCore core = IAccessCoreFactory.GetInstance();

            // The date range trims the series to five bars, and with the first flag true a KLINE
            // element is appended after the formula's own elements.
            IndexResultSet drawn = core.GetIdxResult(Stock, unit, null, StockBonusType.NONE, DATA_TYPE.DAY, 202401040000, 202401100000, true, false);

            Assert.Equal(new[] { 12f, 11f, 13f, 14f, 12f }, drawn.Lines[0].CurrentValues);
            Assert.Equal(new[] { PaintingElementType.Line, PaintingElementType.TEXT, PaintingElementType.Line, PaintingElementType.KLINE },
                drawn.PaintingElements.Select(e => e.ElementType));
            // An output line appears in the element list as the same object as in Lines.
            Assert.Same(drawn.Lines[1], drawn.PaintingElements[2]);
            // X is an index within the trimmed range. The trimmed closes are 12, 11, 13, 14, 12,
            // so C>12 holds at 2 and 3.
            Assert.Equal(new[] { 2f, 3f }, ((TEXTElement)drawn.PaintingElements[1]).PositionList.Select(p => p.X));
            Assert.Equal(5, ((KLINEElement)drawn.PaintingElements[3]).Closes.Count);

            // Without a range or the drawing flag, all ten bars come back and no KLINE is added.
            IndexResultSet plain = core.GetIdxResult(Stock, unit, null, StockBonusType.NONE, DATA_TYPE.DAY, false, false);
            Assert.Equal(10, plain.Lines[1].CurrentValues.Length);
            Assert.Equal(3, plain.PaintingElements.Count);

            // A formula that draws its own KLINE gets no second one, and its Tag stays 1.
            IndexResultSet own = Evaluate("KLINE(O,H,L,C,1);", null, true);
            Assert.Equal(1, ((KLINEElement)Assert.Single(own.PaintingElements)).Tag);
        }

        [Fact]
        public void StatementsRunInOrder()
        {
            // The brace comment and the // comment are skipped. ARR becomes 1, 4, 9, 16, 25. The
            // DOWNTO loop adds 25, skips 4 by CONTINUE, adds 9 to reach 34, and leaves at 2. WHILE
            // stops at N = 3, and S > 30 makes T 1. The unnamed final expression C-O still becomes
            // a fifth line.
            IndexResultSet result = Evaluate(
                "{ 多行\n注释 } // 单行注释\n" +
                "VARIABLE: S:=0, ARR[5]:=0;\n" +
                "FOR I=1 TO 5 DO ARR[I]:=I*I;\n" +
                "FOR I=5 DOWNTO 1 DO BEGIN\n" +
                "  IF I=4 THEN CONTINUE;\n" +
                "  IF I=2 THEN BREAK;\n" +
                "  S:=S+ARR[I];\n" +
                "END;\n" +
                "N:=0;\n" +
                "WHILE N<3 DO N:=N+1;\n" +
                "IF S>30 THEN T:=1; ELSE T:=2;\n" +
                "OUT1:S;OUT2:N;OUT3:T;SQ:ARR[3];\n" +
                "C-O;");

            Assert.Equal(new[] { 34f, 3f, 1f, 9f }, result.Lines.Take(4).Select(l => l.CurrentValue));
            // C-O bar by bar: 10-9.5 = 0.5, 11-10 = 1, 12-11.5 = 0.5, and so on.
            Assert.Equal(new[] { 0.5f, 1, 0.5f, -1, 2, 1, -2, 3, 0.5f, -1 }, result.Lines[4].CurrentValues);
        }

        /// <summary>
        /// Each row gives a formula, the bar to read and the expected value of each line in order.
        /// For example, in the third row at bar 4, MA(C,3) is (12+11+13)/3 = 12, REF(C,1) is 11 and
        /// REFX(C,1) is the next close, 14.
        /// </summary>
        [Theory]
        [InlineData("X1:C;X2:O;X3:H;X4:L;X5:V;X6:AMOUNT;", 3, new object[] { 11f, 12f, 12.5f, 10.5f, 400f, 4400f })]
        [InlineData("X1:ABS(O-C);X2:MAX(C,12);X3:MIN(C,O);X4:MOD(C,4);X5:POW(C,2);X6:ROUND(C/3);X7:SQRT(C+5);X8:TAN(0);", 3,
            new object[] { 1f, 12f, 11f, 3f, 121f, 4f, 4f, 0f })]
        [InlineData("X1:MA(C,3);X2:EMA(C,3);X3:SMA(C,3,1);X4:WMA(C,3);X5:REF(C,1);X6:REFX(C,1);X7:HHV(C,3);X8:LLV(C,3);X9:SUM(C,3);" +
            "Y1:COUNT(C>O,3);Y2:BARSLAST(C<O);Y3:BARSCOUNT(C);Y4:FILTER(C>O,2);Y5:BACKSET(C>12,2);Y6:HHVBARS(O,3);Y7:SETVAL(C>12,0,1,C);" +
            "Y8:SUMBARS(V,1000);Y9:DMA(C,0.5);Z1:TMA(C,0.5,0.5);", 4,
            new object[] { 12f, 12.0625f, 11.617284f, 12.166667f, 11f, 14f, 13f, 11f, 36f, 2f, 1f, 5f, 1f, 1f, 1f, 13f, 3f, 12.0625f, 12.0625f })]
        [InlineData("X1:IF(C>O,C,O);X2:CROSS(C,12);X3:LONGCROSS(C,O+1,2);X4:ALL(C>O,2);X5:ANY(C>O,2);X6:BETWEEN(C,12,14);" +
            "X7:RANGE(C,O,H);X8:VALUEWHEN(C<O,C);X9:LAST(C>9,3,1);Y1:ISUP;", 4,
            new object[] { 13f, 1f, 1f, 0f, 1f, 1f, 1f, 11f, 1f, 1f })]
        [InlineData("X1:STKLABEL;X2:MARKETLABEL;X3:NUMTOSTR(3.14159,2);X4:STRLEFT(STKLABEL,3);X5:STRRIGHT('hello',2);" +
            "X6:STRFIND('hello','l',1);X7:STRLEN(STKLABEL);X8:UPPERSTR('ab');", 0,
            new object[] { "000001", "SZ", "3.14", "000", "lo", 3f, 6f, "AB" })]
        [InlineData("X1:DATE;X2:YEAR;X3:MONTH;X4:DAY;X5:WEEKDAY;X6:TIME;X7:DATEDIFF(DATE,1240201);X8:DAYS1970;", 3,
            new object[] { 1240105f, 2024f, 1f, 5f, 5f, 0f, 27f, 19727f })]
        [InlineData("X1:STD(C,3);X2:STDP(C,3);X3:VAR(C,3);X4:VARP(C,3);X5:AVEDEV(C,3);X6:DEVSQ(C,3);X7:SLOPE(C,3);X8:FORCAST(C,3);" +
            "X9:COVAR(C,O,3);Y1:RELATE(C,O,3);", 4,
            new object[] { 1f, 0.8164966f, 1f, 0.6666667f, 0.6666667f, 2f, 0.5f, 13f, -1f, -1f })]
        [InlineData("X1:FINANCE(59,0,0);X2:FINANCE(59,0,1);X3:FINANCE(59,1,0);X4:FINANCE(59,-1,-1);X5:CAPITAL;X6:FINANCE(59,7,0);", 0,
            new object[] { 500000f, 400000f, 450000f, 500000f, 5000f, 0f })]
        [InlineData("X1:DATACOUNT;X2:SYSPARAM(3);X3:COLORRGB(255,0,16);X4:CURRENTDATE>1240000;", 0,
            new object[] { 10f, 10f, 16711696f, 1f })]
        [InlineData("X1:SGN(MA(C,3)-10);X2:LOD(C,0);X3:REF(C,20);X4:COVAR(C,O,0);X5:RELATE(C,O,0);X6:LONGCROSS(C,11,2);X7:RAND(1);", 2,
            new object[] { 1f, 3f, float.NaN, 2f, 0.9607689f, 1f, 0f })]
        public void BuiltInFunctionsOfEachCategory(string formula, int bar, object[] expected)
        {
            IndexResultSet result = Evaluate(formula);

            // Also proves that each listed output becomes exactly one line.
            Assert.Equal(expected.Length, result.Lines.Count);
            for (int i = 0; i < expected.Length; i++)
            {
                // String lines are compared by text; numeric lines are read at the row's bar, or
                // as their single value, to four decimal places.
                if (expected[i] is string)
                    Assert.Equal(expected[i], result.Lines[i].CurrentStrValue);
                else
                    Assert.Equal((float)expected[i], Value(result.Lines[i], bar), 4);
            }
        }

        /// <summary>
        /// Points are written as X:Y. In DRAWTEXT(C&gt;14,H,...), closes above 14 stand at bars 7,
        /// 8 and 9, and Y is the high of each. DRAWLINE starts at a bar where C&gt;O and ends at
        /// the next bar where C&lt;O.
        /// </summary>
        [Theory]
        [InlineData("DRAWTEXT(C>14,H,'up');", PaintingElementType.TEXT, PositionType.DayLine, "7:15.5 8:16.5 9:16.5")]
        [InlineData("DRAWNUMBER(C>15,H,C,1);", PaintingElementType.NUMBER, PositionType.DayLine, "8:16.5")]
        [InlineData("DRAWICON(C>15,L,3);", PaintingElementType.ICON, PositionType.DayLine, "8:15")]
        [InlineData("DRAWLINE(C>O,H,C<O,L,1);", PaintingElementType.DRAWLINE, PositionType.DayLine, "2:12.5 3:10.5 5:14.5 6:11.5 8:16.5 9:14.5")]
        [InlineData("DRAWLINE(C>O,MA(H,3),C<O,L,1);", PaintingElementType.DRAWLINE, PositionType.DayLine, "2:11.5 3:10.5 5:13.5 6:11.5 8:15.5 9:14.5")]
        [InlineData("DRAWSL(C>15,C,1,2,0);", PaintingElementType.SL, PositionType.DayLine, "8:16")]
        [InlineData("DRAWTEXTEX(1,0,10,20,'hi');", PaintingElementType.TEXT, PositionType.DayLineMainFrame, "10:20")]
        [InlineData("DRAWBKBMP(1,'bg.bmp');", PaintingElementType.BMP, PositionType.SinglePoint, "")]
        [InlineData("DRAWGBK(1,COLORRGB(255,0,0),COLORRGB(0,0,255),1);", PaintingElementType.GBK, PositionType.SinglePoint, "")]
        [InlineData("FILLRGN(C>14,H,L);", PaintingElementType.FILLRGN, PositionType.DayLine, "7:15.5 8:16.5 9:16.5")]
        [InlineData("KLINE(O,H,L,C,1);", PaintingElementType.KLINE, PositionType.SinglePoint, "0:0 1:0 2:0 3:0 4:0 5:0 6:0 7:0 8:0 9:0")]
        [InlineData("PARTLINE(C>14,C);", PaintingElementType.PARTLINE, PositionType.DayLine, "6:12 7:15 7:15 8:16 8:16 9:15")]
        [InlineData("POLYLINE(C>14,C);", PaintingElementType.POLYLINE, PositionType.DayLine, "7:15 8:16 9:15")]
        [InlineData("STICKLINE(C>14,O,C,3,0);", PaintingElementType.STICKLINE, PositionType.DayLine, "7:12 8:15.5 9:16")]
        [InlineData("VERTLINE(C>15);", PaintingElementType.VERTLINE, PositionType.DayLine, "8:0")]
        public void DrawingFunctionsGivePositionedElements(string formula, PaintingElementType type, PositionType position, string points)
        {
            IndexResultSet result = Evaluate(formula, null, true);

            PaintingElement element = (PaintingElement)result.PaintingElements[0];
            Assert.Equal(type, element.ElementType);
            Assert.Equal(position, element.PositionType);
            // A null PositionList, as with BMP and GBK, prints as an empty string.
            Assert.Equal(points, element.PositionList == null ? "" : string.Join(" ", element.PositionList.Select(p => p.X + ":" + p.Y)));
        }

        [Fact]
        public void FormulasReferenceOtherIndicatorsPeriodsStocksAndSeries()
        {
            string err;
            Assert.True(IAccessCoreFactory.GetInstance().AddIndex("REFBASE", Compile("MA3:MA(C,3);M2:C*2;"), out err));
            OtherIndexDataSource.AddIndexData("REFEXT", new[] {
                new TransferDataItem { date = 202401050000, value = 7 }, new TransferDataItem { date = 202401100000, value = 9 } });

            // The forms are "IND.LINE", a bare "IND" (which reads the first line: B equals MA3 at
            // bar 4), "IND#WEEK" for another period, "IND.LINE#WEEK", "SH600000$CLOSE" for another
            // stock's series, and a bare name that was registered as an external series.
            IndexResultSet result = Evaluate("A:\"REFBASE.MA3\";B:\"REFBASE\";D:\"REFBASE#WEEK\";E:\"REFBASE.M2#WEEK\";F:\"SH600000$CLOSE\";G:\"REFEXT\";");

            Assert.Equal(12f, result.Lines[0].CurrentValues[4], 4);
            Assert.Equal(12f, result.Lines[1].CurrentValues[4], 4);
            Assert.True(float.IsNaN(result.Lines[2].CurrentValues[8]));
            Assert.Equal(14f, result.Lines[2].CurrentValues[9], 4);
            // The weekly M2 result is spread back onto every daily bar, giving one value per run
            // of days.
            Assert.Equal(new float[] { 22, 22, 22, 22, 32, 32, 32, 32, 32, 30 }, result.Lines[3].CurrentValues);
            Assert.Equal(new float[] { 20, 21, 23, 23, 24, 25, 26, 27, 28, 29 }, result.Lines[4].CurrentValues);
            // External values land on the bars with matching dates and 0 elsewhere.
            Assert.Equal(new float[] { 0, 0, 0, 7, 0, 0, 9, 0, 0, 0 }, result.Lines[5].CurrentValues);
            // With checking off, a reference to a missing line still compiles and the rest of the
            // formula evaluates. The finally block restores the flag for the other tests.
            Signal.CheckInvokeString = false;
            try
            {
                Assert.Equal(15f, Evaluate("A:\"REFBASE.NONE#WEEK\";B:C;").Lines[1].CurrentValues[9]);
            }
            finally
            {
                Signal.CheckInvokeString = true;
            }
        }

        [Fact]
        public void ExternalSeriesAreHeldAndAligned()
        {
            Assert.True(OtherIndexDataSource.AddIndexData("EXTJOB", new[] {
                new TransferDataItem { date = 1, value = 10 }, new TransferDataItem { date = 3, value = 30 } }));
            // A second add under an existing key is refused.
            Assert.False(OtherIndexDataSource.AddIndexData("EXTJOB", new TransferDataItem[0]));
            Assert.True(OtherIndexDataSource.ContainKey("EXTJOB"));

            // Values are aligned by exact date: date 3 gets 30, and dates 2 and 4, which have no
            // entry, get 0.
            Assert.Equal(new float[] { 0, 30, 0 }, OtherIndexDataSource.GetIndexData("EXTJOB", new long[] { 2, 3, 4 }));

            OtherIndexDataSource.DeleteIndex("EXTJOB");
            Assert.False(OtherIndexDataSource.ContainKey("EXTJOB"));
        }

        [Fact]
        public void StudentsTGivesOneMinusTheTwoTailedArea()
        {
            double p;
            // The result comes back through the out argument as one minus the two-tailed area. For
            // t = 2.228 with 10 degrees of freedom it is 0.95; for t = 1 with one degree of
            // freedom it is 0.5; for t = 0 it is 0.
            TDist.getT(2.228, 10, out p);
            Assert.Equal(0.95, p, 3);
            TDist.getT(1, 1, out p);
            Assert.Equal(0.5, p, 6);
            TDist.getT(0, 10, out p);
            Assert.Equal(0, p);
        }

        [Fact]
        public void EncryptedTextDecryptsWithTheSameKey()
        {
            string cipher, plain;
            // jiami returns 0 on success and gives the cipher text through out. jiemi, and its
            // reader overload, reverse it with the same key.
            Assert.Equal(0, new Encrypt("abc").jiami("A:MA(C,5);", out cipher));
            Assert.NotEqual("A:MA(C,5);", cipher);

            Assert.Equal(0, new Encrypt("abc").jiemi(cipher, out plain));
            Assert.Equal("A:MA(C,5);", plain);
            Assert.Equal("A:MA(C,5);", new Encrypt("abc").jiemi(new StringReader(cipher)).ReadToEnd());
        }

        [Fact]
        public void KeywordAndTokenTablesMatch()
        {
            Assert.Equal(Tokens.WHILE, Keywords.GetToken("WHILE"));
            Assert.Equal(new[] { Tokens.END, Tokens.ENDIF, Tokens.ENDWHILE }, new[] { Keywords.GetToken("END"), Keywords.GetToken("ENDIF"), Keywords.GetToken("ENDWHILE") });
            // Lookup is exact, so a prefix or near-miss gives -1. MaxToken lies past the table, so
            // asking for its string throws.
            Assert.Equal(new[] { -1, -1 }, new[] { Keywords.GetToken("EN"), Keywords.GetToken("ELSX") });
            Assert.Equal("+", Tokens.GetTokenString(Tokens.PLUS));
            Assert.Equal("<String>", Tokens.GetTokenString(Tokens.STRING));
            Assert.Throws<NotSupportedException>(() => Tokens.GetTokenString(Tokens.MaxToken));
        }

        [Fact]
        public void SyntaxTreePrintsWithIndentedBlocks()
        {
            IComplieUnit unit = Compile("IF 1>0 THEN BEGIN K:=1; WHILE K<3 DO K:=K+1; END;A:K;");

            // Operators print by token name and each nested block is indented four more spaces.
            // Sibling links to the next top-level statement.
            Assert.Equal("IF (1 GT 0)\n    K := 1     WHILE (K LT 3)\n        K := (K PLUS 1) \n    ENDWHILE \nENDIF", unit.TreeNode.ToString());
            Assert.Equal("A: K", unit.TreeNode.Sibling.ToString());
        }

        [Fact]
        public void LoneExpressionParses()
        {
            IParser parser = ParserFactory.CreateParser(SupportedLanguage.FS, new StringReader("MA(C,5)+1>O AND NOT(C<O)"));
            parser.Lexer.NextToken();

            Expression expression = parser.ParseExpression();

            // The output shows the precedence: + binds before >, > binds before AND, and NOT takes
            // its parenthesised argument.
            Assert.Equal("(((MA(C,5) PLUS 1) GT O) AND (NOT((C LT O))))", expression.ToString());
        }
    }
}
