/*
 * Runs SQL against one SQLite database whose connection string is set by InitialSQLite. Every
 * method opens a new connection through OpenConnection and disposes it before returning. Writes go
 * through Write, which holds _writeLock for the whole connection's life; batch writes use
 * ExecuteBatch, which wraps every statement of the batch in one transaction. Reads take no lock.
 * The async forms only move the synchronous form onto a thread-pool task, and InitialSQLite must
 * be called before any other method.
 */
using SyreBex.Utils.Helpers;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Threading.Tasks;

namespace SyreBex.Utils
{
    /// <summary>
    /// SQLite数据库操作类（当前用户的数据库）
    /// Every call opens its own connection from the connection string; writes are serialized by
    /// one lock so WAL readers never meet a second writer, and each batch runs in one transaction.
    /// </summary>
    public class SQLiteDBHelper
    {
        #region private members

        /// <summary>
        /// Held from opening a write connection until it is disposed, so only one write connection
        /// from this class exists at a time.
        /// </summary>
        private readonly object _writeLock = new object();

        /// <summary>
        /// Null until InitialSQLite; OpenConnection throws while it is null.
        /// </summary>
        private string _connectionString;

        #endregion

        /// <summary>
        /// Shared by the whole client, so all callers go through the same write lock.
        /// </summary>
        public static SQLiteDBHelper Instance { get; } = new SQLiteDBHelper();

        /// <summary>
        /// 初始化数据库：保存连接串并打开一次（文件不存在时创建，密码不符时抛出异常）
        /// </summary>
        public void InitialSQLite(string connectionString)
        {
            _connectionString = connectionString;
            // The connection is opened and closed at once so a bad file or key fails here, not on
            // the first query.
            using (OpenConnection())
            {
            }
        }

        #region 执行

        /// <summary>
        /// 执行SQL，返回受影响行数
        /// </summary>
        public int ExecuteNonQuery(string sql)
        {
            // A single statement runs without an explicit transaction; SQLite commits it on its
            // own.
            return Write(connection =>
            {
                using (var command = new SQLiteCommand(sql, connection))
                {
                    return command.ExecuteNonQuery();
                }
            });
        }

        public Task<int> ExecuteNonQueryAsync(string sql)
        {
            return Task.Run(() => ExecuteNonQuery(sql));
        }

        /// <summary>
        /// 在一个事务中依次执行多条SQL
        /// </summary>
        public void ExecuteMulitNoQuerySQL(List<string> sqls)
        {
            // Each string is its own SQL statement and takes no parameters; an empty list commits
            // an empty transaction.
            ExecuteBatch(sqls, sql => sql, sql => null);
        }

        /// <summary>
        /// 在一个事务中按formatSql（其中{0}为ID）逐条删除
        /// </summary>
        public void DeleteList(string formatSql, List<string> ids)
        {
            // Each id is put into formatSql by text substitution, one statement per id.
            ExecuteBatch(ids, id => string.Format(formatSql, id), id => null);
        }

        /// <summary>
        /// 用trans生成的更新语句更新一条记录
        /// </summary>
        public int UpdateObject<T>(T item, ITransObject<T> trans)
        {
            // Goes through ExecuteNonQuery, so the update is serialized and failures are logged.
            return ExecuteNonQuery(trans.TransToUpdateSQL(item));
        }

        /// <summary>
        /// 带参数执行一条SQL
        /// </summary>
        public Task ExecuteUpdateAsync(string sql, SQLiteParameter[] parameters)
        {
            // A one-element batch, so the statement runs inside a transaction with its parameters.
            return Task.Run(() => ExecuteBatch(new[] { parameters }, p => sql, p => p));
        }

        /// <summary>
        /// 在一个事务中以每组参数各执行一次SQL
        /// </summary>
        public Task ExecuteUpdateListAsync(string sql, List<SQLiteParameter[]> parametersList)
        {
            // Every parameter set runs the same SQL in one transaction; if one fails, none of the
            // rows are kept.
            return Task.Run(() => ExecuteBatch(parametersList, p => sql, p => p));
        }

        /// <summary>
        /// 批量写入：在一个事务中以trans转换的参数为每个对象执行一次SQL
        /// </summary>
        public void FastExecuteListSync<T>(string sql, IEnumerable<T> items, ITransObject<T> trans)
        {
            // trans.TransToParameter supplies each item's parameters; the SQL text is the same for
            // every item.
            ExecuteBatch(items, item => sql, trans.TransToParameter);
        }

        public Task FastExecuteListAsync<T>(string sql, IEnumerable<T> items, ITransObject<T> trans)
        {
            return Task.Run(() => FastExecuteListSync(sql, items, trans));
        }

        public Task FastExecuteItemAsync<T>(string sql, T item, ITransObject<T> trans)
        {
            // A single item is wrapped in an array so it uses the same batch path.
            return Task.Run(() => FastExecuteListSync(sql, new[] { item }, trans));
        }

        #endregion

        #region 查询

        /// <summary>
        /// 查询并由trans把每行转换为对象
        /// </summary>
        public List<T> ExecuteReaderList<T>(string sql, ITransObject<T> trans)
        {
            var result = new List<T>();
            // Reads open their own connection without taking _writeLock, so they can run while a
            // write is in progress.
            using (var connection = OpenConnection())
            using (var command = new SQLiteCommand(sql, connection))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    // trans.TransToObject is called with the reader positioned on each row in
                    // turn.
                    result.Add(trans.TransToObject(reader));
                }
            }
            return result;
        }

        public Task<List<T>> ExecuteReaderListAsync<T>(string sql, ITransObject<T> trans)
        {
            return Task.Run(() => ExecuteReaderList(sql, trans));
        }

        /// <summary>
        /// 查询首行首列的整数（如COUNT、MAX）；无值或出错时为null
        /// </summary>
        public Task<int?> CountReaderAsync(string sql)
        {
            return Task.Run(() =>
            {
                try
                {
                    object value = ExecuteScalar(sql);
                    // Convert.ToInt32 throws for values outside the int range; that is caught
                    // below and gives null.
                    return value == null ? (int?)null : Convert.ToInt32(value);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(ex);
                    // Any failure, including a query error, gives null instead of a faulted task.
                    return null;
                }
            });
        }

        /// <summary>
        /// 查询首行首列的长整数（如SUM）；无值时为0
        /// </summary>
        public Task<long> longReaderAsync(string sql)
        {
            return Task.Run(() =>
            {
                object value = ExecuteScalar(sql);
                // NULL or no row gives 0; unlike CountReaderAsync, errors fault the task.
                return value == null ? 0L : Convert.ToInt64(value);
            });
        }

        /// <summary>
        /// 查询首行首列的文本；无值时为""
        /// </summary>
        public string StringReader(string sql)
        {
            // NULL or no row gives "".
            return ExecuteScalar(sql)?.ToString() ?? "";
        }

        public Task<string> StringReaderAsync(string sql)
        {
            return Task.Run(() => StringReader(sql));
        }

        #endregion

        #region private methods

        private SQLiteConnection OpenConnection()
        {
            if (_connectionString == null)
            {
                throw new InvalidOperationException("SQLiteDBHelper is not initialized.");
            }
            var connection = new SQLiteConnection(_connectionString);
            // If Open fails, the connection is disposed before the exception is rethrown, so a
            // failed open does not leave an undisposed connection.
            try
            {
                connection.Open();
                return connection;
            }
            catch
            {
                connection.Dispose();
                throw;
            }
        }

        /// <summary>
        /// First column of the first row; null for no row or a NULL value.
        /// </summary>
        private object ExecuteScalar(string sql)
        {
            using (var connection = OpenConnection())
            using (var command = new SQLiteCommand(sql, connection))
            {
                object value = command.ExecuteScalar();
                // Both "no row" and a NULL column become null for callers.
                return value is DBNull ? null : value;
            }
        }

        private TResult Write<TResult>(Func<SQLiteConnection, TResult> work)
        {
            // Failures are logged here as well, since many callers start the async forms without
            // awaiting them.
            try
            {
                // The lock is taken before the connection opens and held until it is disposed.
                lock (_writeLock)
                {
                    using (var connection = OpenConnection())
                    {
                        return work(connection);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
                // The exception is rethrown after logging, so awaited and synchronous callers
                // still see it.
                throw;
            }
        }

        /// <summary>
        /// Runs one statement per item inside a single transaction; a failure rolls back the whole
        /// batch and is thrown.
        /// </summary>
        private void ExecuteBatch<TItem>(IEnumerable<TItem> items, Func<TItem, string> sqlOf, Func<TItem, SQLiteParameter[]> parametersOf)
        {
            Write(connection =>
            {
                // All statements share this transaction; leaving the using block without Commit
                // rolls it back.
                using (var transaction = connection.BeginTransaction())
                {
                    foreach (var item in items)
                    {
                        using (var command = new SQLiteCommand(sqlOf(item), connection, transaction))
                        {
                            // A null from parametersOf means the statement runs without
                            // parameters.
                            var parameters = parametersOf(item);
                            if (parameters != null)
                            {
                                command.Parameters.AddRange(parameters);
                            }
                            command.ExecuteNonQuery();
                        }
                    }
                    // Commit runs only after every statement has succeeded.
                    transaction.Commit();
                }
                // The value is a placeholder because Write needs a result type.
                return 0;
            });
        }

        #endregion
    }
}
