/*
 * Maps objects of type T to and from SQLite: parameter arrays, rows read from a data reader, and
 * update SQL text.
 */
using System.Data.SQLite;

namespace SyreBex.Utils
{
    public interface ITransObject<T>
    {
        SQLiteParameter[] TransToParameter(T version);

        SQLiteParameter[] GetParamaters();

        T TransToObject(SQLiteDataReader reader);

        string TransToUpdateSQL(T version);
    }
}
