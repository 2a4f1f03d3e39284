/*
 * Runs xUnit tests of the rules that the caller paths rest on: parameter defaults and ranges,
 * where compile errors are reported, operator results, drawing options, gap filling in external
 * series, reference checking, key-dependent encryption, and how statements and variables run. The
 * tests use the same TestFormula helpers and the same ten daily bars as CallerTests.
 */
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
    /// The rules, branches and error paths that the calls in CallerTests rest on.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void ParameterOutsideItsRangeOrMissingTakesTheDefault()
        {
            IParser parser = ParserFactory.CreateParser(SupportedLanguage.FS, new StringReader("INPUT:N(2,1,5);\nK:MA(C,N)+M;"));
            parser.AddParameter("M", 100, 0, 1000);
            parser.Parse();

            // M = 2000 lies outside 0 to 1000, so it takes its default 100; N = 9 lies outside 1
            // to 5, so it takes 2. At bar 3 that is (12+11)/2 + 100.
            IndexResultSet outside = Evaluate(parser.ComplieUnit, new List<float> { 2000, 9 });
            Assert.Equal(new[] { 100f, 2f }, outside.ParasInfo);
            Assert.Equal((12 + 11) / 2f + 100, outside.Lines[0].CurrentValues[3], 4);

            // Values missing from the end of the list take their defaults: M = 5 and N stays 2.
            Assert.Equal(new[] { 5f, 2f }, Evaluate(parser.ComplieUnit, new List<float> { 5 }).ParasInfo);
            Assert.Equal(new[] { 100f, 2f }, Evaluate(parser.ComplieUnit).ParasInfo);
            // P and Q are declared with only a default, and both given values are used, -9
            // included: 7 + (-9) = -2.
            Assert.Equal(-2f, Evaluate(Compile("INPUT:P(5),Q(5);A:P+Q;"), new List<float> { 7, -9 }).Lines[0].CurrentValue);
        }

        [Theory]
        [InlineData("", 1, 1, "必须有至少一个输出表达式!")]
        [InlineData("A:FOO(1);", 1, 3, "未定义的函数 FOO!")]
        [InlineData("A:MA(C);", 1, 3, "MA 错误的参数数量")]
        [InlineData("A:MA('x',5);", 1, 3, "MA 错误的参数类型")]
        [InlineData("A:C;\nIF C>O THEN K:=1;", 2, 1, "IF条件只能为单值")]
        [InlineData("A:C\nB:O;", 2, 1, "缺少 分号")]
        [InlineData("A:C;\nINPUT:N 5;", 2, 9, "错误的参数声明")]
        [InlineData("A:C,FOO;", 1, 5, "错误的线型设置函数: FOO")]
        [InlineData("A:C,COLORXYZ;", 1, 5, "颜色值错误")]
        [InlineData("A:C;K:=1;K:1;K:2;", 1, 14, "重复输出同名!")]
        [InlineData("{a\rcomment}\r\n// 注释\nA:C+;", 4, 5, "语法错误")]
        public void CompileErrorsAreReportedWhereTheyStand(string formula, int line, int col, string message)
        {
            IParser parser = Parse(formula);

            // Only the first reported error is checked.
            ErrorItem first = parser.Errors.ErrorList[0];
            Assert.Equal(message, first.ErrorMessage);
            Assert.Equal(new[] { line, col }, new[] { first.Line, first.Column });
        }

        [Fact]
        public void NumbersAndOperatorsEvaluate()
        {
            // At bar 4, C is 13 and O is 11, so X1 = 2, X2 = 7, X7 = 143 and X9 = 0. For Y1, 0x1F
            // is 31 and 1.5e1 is 15, so 31 + 15 + .5 = 46.5.
            IndexResultSet result = Evaluate("X1:C-O;X2:20-C;X3:C/2;X4:C>=12 AND C<15;X5:C<11 OR C>15;X6:NOT(C>O);X7:C*O;X8:C<>O;X9:C=O+1;" +
                "Y1:0x1F+1.5e1+.5;Y2:(1+2)*3-4/2;Y3:2>=3;");

            Assert.Equal(new[] { 2f, 7f, 6.5f, 1f, 0f, 0f, 143f, 1f, 0f, 46.5f, 7f, 0f }, result.Lines.Select(l => Value(l, 4)));
        }

        [Fact]
        public void DrawingOptionsSetColoursStylesAndPlacement()
        {
            // The style word 长虚线 becomes DASH, COLOR0080FF is read as hex, ALIGN2 sets Align and
            // PXUP5 sets Offset 5. The text element is at index 3 because the three output lines
            // come first.
            IComplieUnit unit = Compile("A:C,COLORRED,LINETHICK3,PRECISION1,NOAXIS;B:O,COLOR0080FF,长虚线;X1:H,POINTDOT;" +
                "DRAWTEXT(C>O,H,'t'),COLORBLUE,ALIGN2,PXUP5;");

            OutputLines a = unit.OutputList[0], b = unit.OutputList[1];
            Assert.Equal(Color.Red.ToArgb(), a.LineColor.ToArgb());
            Assert.Equal(new[] { 3, 1 }, new[] { a.Width, a.Precision });
            Assert.True(a.NoAxis);
            Assert.Equal(Color.FromArgb(0, 128, 255).ToArgb(), b.LineColor.ToArgb());
            Assert.Equal(new[] { LineStyle.DASH, LineStyle.POINTDOT }, new[] { b.LineStyle, unit.OutputList[2].LineStyle });
            TEXTElement text = (TEXTElement)unit.PaintingElements[3];
            Assert.Equal(Color.Blue.ToArgb(), text.TextColor.ToArgb());
            Assert.Equal(new[] { 2, 5 }, new[] { text.Align, text.Offset });
        }

        /// <summary>
        /// With no fill info, gaps get 0. FIRST gives the info's value, -1, in the gaps. NO_FILLING
        /// gives 30 on dates 2 and 4.
        /// </summary>
        [Theory]
        [InlineData(null, new float[] { 10, 0, 30, 0 })]
        [InlineData(CustomIndexValueType.FIRST, new float[] { 10, -1, 30, -1 })]
        [InlineData(CustomIndexValueType.NO_FILLING, new float[] { 10, 30, 30, 30 })]
        public void ExternalSeriesFillGaps(CustomIndexValueType? fill, float[] expected)
        {
            // Each case uses its own key so the cases share no entry; afterwards only the
            // additional info is removed.
            string key = "FILL" + fill;
            OtherIndexDataSource.AddIndexData(key, new[] { new TransferDataItem { date = 1, value = 10 }, new TransferDataItem { date = 3, value = 30 } });
            if (fill != null)
                OtherIndexDataSource.AddAdditionalInfo(key, new CustomIndexValueInfo(-1, fill.Value));

            Assert.Equal(expected, OtherIndexDataSource.GetIndexData(key, new long[] { 1, 2, 3, 4 }));
            OtherIndexDataSource.DeleteAdditionalIndexInfo(key);
        }

        [Theory]
        [InlineData("A:\"NOSUCH.X\";")]
        [InlineData("A:\"NOSUCH#WEEK\";")]
        [InlineData("A:\"NOSUCH.X#WEEK\";")]
        [InlineData("A:\"NOSUCH\";")]
        public void UnregisteredIndicatorIsRefusedWhileChecking(string formula)
        {
            // With checking on, every form of reference to an unregistered indicator fails with
            // the same message; with it off, all of them compile without errors.
            Assert.Equal("引用的指标不存在", Parse(formula).Errors.ErrorList[0].ErrorMessage);
            Signal.CheckInvokeString = false;
            try
            {
                Assert.Equal(0, Parse(formula).Errors.count);
            }
            finally
            {
                Signal.CheckInvokeString = true;
            }
        }

        [Fact]
        public void StrmidTakesThreeArguments()
        {
            // Start 2 and length 3 take "ell" from "hello".
            Assert.Equal("ell", Evaluate("A:STRMID('hello',2,3);").Lines[0].CurrentStrValue);
            Assert.Equal("STRMID 错误的参数数量", Parse("A:STRMID('hello');").Errors.ErrorList[0].ErrorMessage);
        }

        [Fact]
        public void EncryptionDependsOnTheKey()
        {
            string withAbc, withXyz, back;
            new Encrypt("abc").jiami("A:MA(C,5);", out withAbc);
            new Encrypt("xyz").jiami("A:MA(C,5);", out withXyz);

            // Different keys give different cipher text, and decrypting with the wrong key does
            // not give back the plain text.
            Assert.NotEqual(withAbc, withXyz);
            new Encrypt("xyz").jiemi(withAbc, out back);
            Assert.NotEqual("A:MA(C,5);", back);
        }

        [Fact]
        public void PlainVariableAndConstantsPrint()
        {
            // An assignment prints as "X := C", an output as "name: expression", and strings keep
            // their single quotes.
            Assert.Equal("X := C", Compile("X:=C;").TreeNode.ToString());
            Assert.Equal("M5: MA(C,5)", Compile("M5:MA(C,5);").TreeNode.ToString());
            Assert.Equal("A: STRLEFT('abc',2)", Compile("A:STRLEFT('abc',2);").TreeNode.ToString());
        }

        /// <summary>
        /// Empty statements and a top-level BEGIN...END block must not stop later statements. At
        /// bar 1 the close is 11 and the open is 10.
        /// </summary>
        [Theory]
        [InlineData("A:C;;B:O;")]
        [InlineData(";A:C;B:O;")]
        [InlineData("X2:H;BEGIN A:C;B:O;END;X3:L;")]
        public void EveryStatementRuns(string formula)
        {
            IndexResultSet result = Evaluate(formula);

            Assert.Equal(11f, result.Lines.Single(l => l.Name == "A").CurrentValues[1]);
            Assert.Equal(10f, result.Lines.Single(l => l.Name == "B").CurrentValues[1]);
        }

        [Fact]
        public void BuiltInsLeaveTheVariablesTheyReadUnchanged()
        {
            // REF reading X5 must not shift X5 itself: A is 10 at bar 1 while B still reads 11.
            IndexResultSet result = Evaluate("X5:=C;A:REF(X5,1);B:X5;");

            Assert.Equal(new[] { 10f, 11f }, new[] { result.Lines[0].CurrentValues[1], result.Lines[1].CurrentValues[1] });
        }

        [Fact]
        public void RepeatedVariableIsAnErrorNotAnException()
        {
            Assert.Equal("相同名字的变量或者参数已经声明", Parse("VARIABLE: K:=1; VARIABLE: K:=2;").Errors.ErrorList[0].ErrorMessage);
            // A missing := is reported at column 13, where the 1 stands.
            Assert.StartsWith("行 1列 13", Parse("VARIABLE: K 1;").Errors.ToString());
        }

        [Fact]
        public void VariableScalarStartsFromItsDeclaredValueEachTime()
        {
            // Each evaluation restarts N at its declared 0, so both runs give 1 rather than 1 and
            // then 2.
            IComplieUnit unit = Compile("VARIABLE: N:=0; N:=N+1; A:N;");

            Assert.Equal(1f, Evaluate(unit).Lines[0].CurrentValue);
            Assert.Equal(1f, Evaluate(unit).Lines[0].CurrentValue);
        }

        [Fact]
        public void LoopsIncludeTheirEndsAndContinue()
        {
            // TO and DOWNTO include both ends: 1 TO 4 runs four times, 1 TO 1 once and 2 DOWNTO 1
            // twice. CONTINUE skips I = 2, so S = 1 + 3 + 4 = 8.
            IndexResultSet result = Evaluate("K:=0;FOR I=1 TO 4 DO K:=K+1;J:=0;FOR I=1 TO 1 DO J:=J+1;W:=0;FOR I=2 DOWNTO 1 DO W:=W+1;" +
                "S:=0;FOR I=1 TO 4 DO BEGIN IF I=2 THEN CONTINUE; S:=S+I; END;A:K;B:J;D:S;E:W;");

            Assert.Equal(new[] { 4f, 1f, 8f, 2f }, result.Lines.Select(l => l.CurrentValue));
        }

        [Fact]
        public void SingleValueConditionsGiveWholeSeries()
        {
            // DATACOUNT is 10, which is not > 10, so A takes O on every bar; N = 5 > 3, so B takes
            // C. BETWEEN is inclusive and order-free: bar 3 (O 12, C 11) gives 1, while bar 5 (O
            // 13, C 14) gives 0.
            IndexResultSet result = Evaluate("INPUT:N(5);A:IF(DATACOUNT>10,C,O);B:IF(N>3,C,O);D:BETWEEN(12,O,C);");

            Assert.Equal(new[] { 9.5f, 10, 11.5f, 12, 11, 13, 14, 12, 15.5f, 16 }, result.Lines[0].CurrentValues);
            Assert.Equal(new float[] { 10, 11, 12, 11, 13, 14, 12, 15, 16, 15 }, result.Lines[1].CurrentValues);
            Assert.Equal(new float[] { 0, 0, 1, 1, 1, 0, 1, 1, 0, 0 }, result.Lines[2].CurrentValues);
        }

        [Fact]
        public void FracpartT0totimeAndNegativeSetval()
        {
            // All closes are whole numbers, so A is 0 everywhere. FRACPART(-2.5) keeps the sign,
            // giving -0.5. C/4 gives 2.5, 2.75 and 3, so D is 0.5, 0.75 and 0. Only bar 8 has
            // C>15, yet X2 shows the closes 12, 15, 16 at bars 6 to 8.
            IndexResultSet result = Evaluate("A:FRACPART(C);B:FRACPART(0-2.5);D:FRACPART(C/4);X1:T0TOTIME(TIMETOT0(93015));X2:SETVAL(C>15,0,-2,C);");

            Assert.All(result.Lines[0].CurrentValues, v => Assert.Equal(0f, v));
            Assert.Equal(-0.5f, result.Lines[1].CurrentValue);
            Assert.Equal(new[] { 0.5f, 0.75f, 0f }, result.Lines[2].CurrentValues.Take(3));
            Assert.Equal(93015f, result.Lines[3].CurrentValues[0]);
            Assert.Equal(new float[] { 0, 0, 0, 0, 0, 0, 12, 15, 16, 0 }, result.Lines[4].CurrentValues);
        }

        [Fact]
        public void IfWithoutElseHasNoElseStatements()
        {
            // HasElseStatements is false when no ELSE follows and true when one does.
            Assert.False(((IfElseStatement)Compile("IF 1>0 THEN K:=1;").TreeNode).HasElseStatements);
            Assert.True(((IfElseStatement)Compile("IF 1>0 THEN K:=1; ELSE K:=2;").TreeNode).HasElseStatements);
        }
    }
}
