using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using SyreBex.Common.Enum;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using SyreBex.Utils.STP;
using Xunit;

namespace RalvaNia.Tests
{
    /// <summary>
    /// The helpers of part 012 (SyreBex.Utils). SQLiteDBHelper is one process-wide instance, so
    /// every test class that opens it belongs to the "SQLiteDBHelper" collection.
    /// </summary>
    [Collection("SQLiteDBHelper")]
    public class UtilsTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "RalvaNiaUtils" + Guid.NewGuid().ToString("N"));

        public UtilsTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        private class Row
        {
            public string Name;
            public long Size;
        }

        /// <summary>
        /// Maps Row to table Item (Name, Size) by position, like the model part's *Trans classes.
        /// </summary>
        private class RowTrans : ITransObject<Row>
        {
            public SQLiteParameter[] GetParamaters()
            {
                return new[] { new SQLiteParameter("@Name", DbType.String), new SQLiteParameter("@Size", DbType.Int64) };
            }

            public SQLiteParameter[] TransToParameter(Row row)
            {
                var parameters = GetParamaters();
                parameters[0].Value = row.Name;
                parameters[1].Value = row.Size;
                return parameters;
            }

            public Row TransToObject(SQLiteDataReader reader)
            {
                return new Row { Name = reader.GetString(0), Size = reader.GetInt64(1) };
            }

            public string TransToUpdateSQL(Row row)
            {
                return string.Format("UPDATE Item SET Size = {0} WHERE Name = '{1}'", row.Size, row.Name.Replace("'", "''"));
            }
        }

        private const string InsertSql = "INSERT INTO Item (Name, Size) VALUES (@Name, @Size)";

        private string OpenDatabase(string password)
        {
            string file = Path.Combine(_folder, "test.dat");
            SQLiteDBHelper.Instance.InitialSQLite($"Data Source={file};Pooling=true;FailIfMissing=false;Password={password};Journal Mode=WAL");
            return file;
        }

        [Fact]
        public async Task SQLiteDBHelper_WritesParametersAndReadsObjectsThroughTrans()
        {
            OpenDatabase("key1");
            var db = SQLiteDBHelper.Instance;
            db.ExecuteMulitNoQuerySQL(new List<string> { "CREATE TABLE IF NOT EXISTS Item (Name VARCHAR PRIMARY KEY NOT NULL, Size INT)" });
            var trans = new RowTrans();

            await db.ExecuteUpdateAsync(InsertSql, trans.TransToParameter(new Row { Name = "O'Neil; DROP TABLE Item", Size = 5 }));
            await db.FastExecuteItemAsync(InsertSql, new Row { Name = "b", Size = 7 }, trans);
            db.UpdateObject(new Row { Name = "b", Size = 8 }, trans);

            var rows = await db.ExecuteReaderListAsync("SELECT Name, Size FROM Item ORDER BY Size", trans);
            Assert.Equal(new[] { "O'Neil; DROP TABLE Item", "b" }, rows.Select(r => r.Name));
            Assert.Equal(new long[] { 5, 8 }, rows.Select(r => r.Size));
            Assert.Equal(2, await db.CountReaderAsync("SELECT COUNT(*) FROM Item"));
            Assert.Null(await db.CountReaderAsync("SELECT MAX(Size) FROM Item WHERE Size > 100"));
            Assert.Equal(13, await db.longReaderAsync("SELECT SUM(Size) FROM Item"));
            Assert.Equal("b", db.StringReader("SELECT Name FROM Item WHERE Size = 8"));
            Assert.Equal("", await db.StringReaderAsync("SELECT Name FROM Item WHERE Size = 0"));

            db.DeleteList("DELETE FROM Item WHERE Name = '{0}'", new List<string> { "b" });
            Assert.Equal(1, db.ExecuteNonQuery("DELETE FROM Item"));
        }

        [Fact]
        public async Task SQLiteDBHelper_BatchInsertsInOneTransaction()
        {
            OpenDatabase("key2");
            var db = SQLiteDBHelper.Instance;
            db.ExecuteNonQuery("CREATE TABLE Item (Name VARCHAR PRIMARY KEY NOT NULL, Size INT)");
            var trans = new RowTrans();

            await db.FastExecuteListAsync(InsertSql, Enumerable.Range(0, 500).Select(i => new Row { Name = "n" + i, Size = i }).ToList(), trans);
            Assert.Equal(500, await db.CountReaderAsync("SELECT COUNT(*) FROM Item"));

            // The last row repeats a key: the whole batch is rolled back, not just that row.
            var failing = new List<Row> { new Row { Name = "x1" }, new Row { Name = "x2" }, new Row { Name = "n0" } };
            Assert.ThrowsAny<SQLiteException>(() => db.FastExecuteListSync(InsertSql, failing, trans));
            Assert.Equal(500, await db.CountReaderAsync("SELECT COUNT(*) FROM Item"));

            await db.ExecuteUpdateListAsync("UPDATE Item SET Size = @Size WHERE Name = @Name",
                new List<SQLiteParameter[]> { trans.TransToParameter(new Row { Name = "n1", Size = 1000 }), trans.TransToParameter(new Row { Name = "n2", Size = 2000 }) });
            Assert.Equal(3000, await db.longReaderAsync("SELECT SUM(Size) FROM Item WHERE Size >= 1000"));
        }

        [Fact]
        public async Task SQLiteDBHelper_EncryptsTheFileAndRefusesAWrongPassword()
        {
            string file = OpenDatabase("right");
            SQLiteDBHelper.Instance.ExecuteNonQuery("CREATE TABLE Item (Name VARCHAR, Size INT)");
            SQLiteDBHelper.Instance.ExecuteNonQuery("INSERT INTO Item VALUES ('secret', 1)");

            byte[] head = File.ReadAllBytes(file).Take(16).ToArray();
            Assert.NotEqual("SQLite format 3\0", Encoding.ASCII.GetString(head));
            Assert.DoesNotContain("secret", Encoding.ASCII.GetString(File.ReadAllBytes(file)));

            Assert.ThrowsAny<SQLiteException>(() => OpenDatabase("wrong"));
            OpenDatabase("right");
            Assert.Equal("secret", SQLiteDBHelper.Instance.StringReader("SELECT Name FROM Item"));
        }

        [Fact]
        public void IniFileHelper_RoundTripsValuesAndSections()
        {
            string path = Path.Combine(_folder, "sub", "Setting.ini");
            var ini = new IniFileHelper(path);
            Assert.Equal("", ini.IniReadValue("Setting", "Version"));
            Assert.Equal("", ini.IniReadValue("Setting", null));

            ini.INIWriteItems(path, "Setting", "Version=1.0");
            ini.IniWriteValue("Setting", "Language", "zh-CN");
            ini.IniWriteValue("SyncSetting", "SyncPath", @"D:\同步 盘");
            ini.IniWriteValue("setting", "version", "2.0");
            ini.IniCheckOrAddValue("Setting", "Language", "en-US");
            ini.IniCheckOrAddValue("Setting", "DiscreteTime", "1440");

            var reread = new IniFileHelper(path);
            Assert.Equal("2.0", reread.IniReadValue("Setting", "Version"));
            Assert.Equal("zh-CN", reread.IniReadValue("SETTING", "language"));
            Assert.Equal("1440", reread.IniReadValue("Setting", "DiscreteTime"));
            Assert.Equal(@"D:\同步 盘", reread.IniReadValue("SyncSetting", "SyncPath"));
            Assert.Equal(new[] { "Version", "Language", "DiscreteTime" }, reread.IniReadValue("Setting", null).Split('\0'));

            reread.INIWriteItems(path, "Setting", "Version=3.0");
            Assert.Equal("", reread.IniReadValue("Setting", "Language"));
            Assert.Equal("3.0", reread.IniReadValue("Setting", "Version"));
            Assert.Equal(@"D:\同步 盘", reread.IniReadValue("SyncSetting", "SyncPath"));
        }

        [Fact]
        public void ServerConfigHelper_ReadsTheCnRegionOfTheServerConfigFile()
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServerConfigTest");
            File.WriteAllText(file, "{\"cn\":{\"checkNetWork\":\"http://127.0.0.1:8080/check\",\"PUSH\":\"http://127.0.0.1:8081\"},\"eu\":{\"PUSH\":\"x\"}}");
            try
            {
                Assert.True(ServerConfigHelper.isFileExist(true));
                Assert.Equal("http://127.0.0.1:8081", ServerConfigHelper.GetServerAddress(ServiceAddressEnum.PUSH, true));
                Assert.Equal("http://127.0.0.1:8080/check", ServerConfigHelper.GetServerAddress(ServiceAddressEnum.checkNetWork, true));
            }
            finally
            {
                File.Delete(file);
            }
            Assert.False(ServerConfigHelper.isFileExist(true));
        }

        [Fact]
        public void TraceIdHelper_PrefixesTheBaseCommandOfTheLogType()
        {
            var format = new Regex(@"^(\d{5})_11_\d+_[1-9]\d{7}$");
            Assert.Equal("04100", format.Match(TraceIdHelper.GetTraceId(UpLogType.GalleryUpload)).Groups[1].Value);
            Assert.Equal("00001", format.Match(TraceIdHelper.GetTraceId(OperateBisicEventType.LOOK_DOWNLOADORIGINALCHANGE)).Groups[1].Value);
            // An UpLogType value without the attribute keeps its own number.
            string ownNumber = ((int)UpLogType.Lifecycle).ToString().PadLeft(5, '0');
            Assert.Equal(ownNumber, format.Match(TraceIdHelper.GetTraceId(UpLogType.Lifecycle)).Groups[1].Value);
        }

        [Fact]
        public void Hashes_AndCiphers_MatchKnownVectors()
        {
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", EncryptHelper.MD5Encrypt("abc"));
            Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", EncryptHelper.SHA256Encrypt("abc"));
            // RFC 4231, test case 2.
            Assert.Equal("5bdcc146bf60754e6a042426089575c75a003f089d2739839dec58b964ec3843",
                Hex(EncryptHelper.HmacSHA256(Encoding.ASCII.GetBytes("Jefe"), Encoding.ASCII.GetBytes("what do ya want for nothing?"))));
            Assert.Equal(0xCBF43926UL, CRC32Helper.GetCRC32Str("123456789"));

            // NIST SP 800-38A, F.2.1 (AES-128-CBC) and F.2.5 (AES-256-CBC), first block.
            byte[] iv = Bytes("000102030405060708090a0b0c0d0e0f");
            byte[] plain = Bytes("6bc1bee22e409f96e93d7e117393172a");
            byte[] key128 = Bytes("2b7e151628aed2a6abf7158809cf4f3c");
            byte[] key256 = Bytes("603deb1015ca71be2b73aef0857d77811f352c073b6108d72d9810a30914dff4");
            Assert.Equal("7649abac8119b246cee98e9b12e9197d", Hex(AESCBCUtils.EncryptNoHead(plain, key128, iv)).Substring(0, 32));
            byte[] cipher = AESCBCUtils.AES_CBC_256_Encrypt(plain, key256, iv);
            Assert.Equal("f58c4c04d6e5f1ba779eabfb5f7bfbd6", Hex(cipher).Substring(0, 32));
            Assert.Equal(plain, AESCBCUtils.AES_CBC_256_Decrypt(cipher, key256, iv));
        }

        [Fact]
        public void SmartThreadPool_RunsQueuedWorkOnWorkersByPriority()
        {
            var pool = new SmartThreadPool(1);
            var gate = new ManualResetEventSlim();
            var started = new ManualResetEventSlim();
            var order = new List<string>();
            var done = new CountdownEvent(3);
            int testThread = Thread.CurrentThread.ManagedThreadId;
            int workerThread = testThread;

            // The only worker is held busy while the rest queue up behind it.
            pool.QueueWorkItem<int>(_ => { workerThread = Thread.CurrentThread.ManagedThreadId; started.Set(); gate.Wait(); }, 0, WorkItemPriority.Normal);
            Assert.True(started.Wait(5000));
            pool.QueueWorkItem<string, int>((s, i) => { lock (order) { order.Add(s + i); } done.Signal(); }, "normal", 1, WorkItemPriority.Normal);
            IWorkItemResult cancelled = pool.QueueWorkItem<string>(s => order.Add(s), "cancelled", WorkItemPriority.Highest);
            pool.QueueWorkItem<string, int, bool>((s, i, b) => { lock (order) { order.Add(s + i + b); } done.Signal(); }, "high", 2, true, WorkItemPriority.Highest);
            var last = pool.QueueWorkItem<string>(s => { lock (order) { order.Add(s); } done.Signal(); }, "last", WorkItemPriority.Normal);

            Assert.True(cancelled.Cancel(true));
            gate.Set();
            Assert.True(done.Wait(5000));
            Assert.Equal(new[] { "high2True", "normal1", "last" }, order);
            Assert.NotEqual(testThread, workerThread);
            Assert.False(last.Cancel(true));

            // Items queued together start on their own threads, so they can wait for each other.
            var wide = new SmartThreadPool(3);
            var barrier = new Barrier(3);
            var met = new CountdownEvent(3);
            for (int i = 0; i < 3; i++)
            {
                wide.QueueWorkItem<int>(_ => { if (barrier.SignalAndWait(5000)) met.Signal(); }, i, WorkItemPriority.Normal);
            }
            Assert.True(met.Wait(5000));
        }

        private static byte[] Bytes(string hex)
        {
            return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
        }

        private static string Hex(byte[] data)
        {
            return BitConverter.ToString(data).Replace("-", "").ToLower();
        }
    }
}
