using System;
using System.IO;
using BRITEZA.IndexCenterCore;
using BRITEZA.IndexCenterCore.Common;
using BRITEZA.IndexCenterCore.Stubs;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IndexCenterCore.Tests
{
    public class JobTests
    {
        static readonly StockInfo Stock = new StockInfo { StockCode = "000001", MarketType = MarketType.SZ };

        static JobTests()
        {
            Signal.StaticDataSource = new CsvDataProvider(Path.Combine(AppContext.BaseDirectory, "data"));
        }

        [Fact]
        public void EvaluatesMovingAverageOverCsvQuotes()
        {
            IParser parser = ParserFactory.CreateParser(SupportedLanguage.FS, new StringReader("MA5:MA(CLOSE,5);"));
            parser.Parse();
            Assert.Empty(parser.Errors.ErrorList);
            IAccessCore core = IAccessCoreFactory.GetInstance();
            string err;
            Assert.True(core.AddIndex("MA5TEST", parser.ComplieUnit, out err));

            IndexResultSet result = core.GetIdxResult(Stock, "MA5TEST", null, StockBonusType.NONE, DATA_TYPE.DAY, 0, 0, false);

            float[] ma = result.Lines[0].CurrentValues;
            Assert.Equal(10, ma.Length);
            Assert.True(float.IsNaN(ma[3]));
            Assert.Equal((10 + 11 + 12 + 11 + 13) / 5f, ma[4], 4);
            Assert.Equal((14 + 12 + 15 + 16 + 15) / 5f, ma[9], 4);
        }
    }
}
