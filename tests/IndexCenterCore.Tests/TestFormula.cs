using System;
using System.Collections.Generic;
using System.IO;
using BRITEZA.IndexCenterCore;
using BRITEZA.IndexCenterCore.Common;
using BRITEZA.IndexCenterCore.Stubs;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IndexCenterCore.Tests
{
    /// <summary>
    /// Compiles and evaluates formulas the way a caller does, over the quotes in data/: SZ000001
    /// has ten daily bars (20240102..20240115, closes 10,11,12,11,13,14,12,15,16,15), three
    /// weekly bars and a finance file; SH600000 has daily bars without 20240104.
    /// </summary>
    static class TestFormula
    {
        public static readonly StockInfo Stock = new StockInfo { StockCode = "000001", MarketType = MarketType.SZ };

        static TestFormula()
        {
            Signal.StaticDataSource = new CsvDataProvider(Path.Combine(AppContext.BaseDirectory, "data"));
        }

        public static IParser Parse(string text)
        {
            IParser parser = ParserFactory.CreateParser(SupportedLanguage.FS, new StringReader(text));
            parser.Parse();
            return parser;
        }

        public static IComplieUnit Compile(string text)
        {
            IParser parser = Parse(text);
            Assert.Equal("", parser.Errors.ToString());
            return parser.ComplieUnit;
        }

        public static IndexResultSet Evaluate(string text, List<float> paras = null, bool drawing = false)
        {
            return Evaluate(Compile(text), paras, drawing);
        }

        public static IndexResultSet Evaluate(IComplieUnit unit, List<float> paras = null, bool drawing = false)
        {
            IndexResultSet result = IAccessCoreFactory.GetInstance().GetIdxResult(Stock, unit, paras, StockBonusType.NONE, DATA_TYPE.DAY, drawing, false);
            Assert.NotNull(result);
            return result;
        }

        /// <summary>
        /// The value of a line on a bar; a single value stands for every bar.
        /// </summary>
        public static float Value(OutputLines line, int bar)
        {
            return line.ValueType == Value_Type.SINGLE ? line.CurrentValue : line.CurrentValues[bar];
        }
    }
}
