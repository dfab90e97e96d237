// Stand-in for the C# SQLite port's Sqlite3 class: each call is handed to the native SQLite of NuGet SQLitePCLRaw.bundle_e_sqlite3.
using SQLitePCL;

namespace Community.CsharpSqlite
{
	public class Sqlite3
	{
		public const int SQLITE_OK = 0;
		public const int SQLITE_MISUSE = 21;
		public const int SQLITE_ROW = 100;
		public const int SQLITE_INTEGER = 1;
		public const int SQLITE_FLOAT = 2;
		public const int SQLITE_TEXT = 3;
		public const int SQLITE_BLOB = 4;

		static Sqlite3()
		{
			Batteries_V2.Init();
		}

		/// <summary>An open database connection.</summary>
		public class sqlite3
		{
			internal SQLitePCL.sqlite3 handle;
		}

		/// <summary>A prepared statement.</summary>
		public class Vdbe
		{
			internal sqlite3_stmt handle;
		}

		public static int sqlite3_open(string zFilename, out sqlite3 ppDb)
		{
			ppDb = new sqlite3();
			return raw.sqlite3_open(zFilename, out ppDb.handle);
		}

		public static int sqlite3_close(sqlite3 db)
		{
			return db == null ? SQLITE_OK : raw.sqlite3_close_v2(db.handle);
		}

		public static string sqlite3_errmsg(sqlite3 db)
		{
			return raw.sqlite3_errmsg(db.handle).utf8_to_string();
		}

		/// <summary>Runs every statement of the text; errmsg gets SQLite's message when one fails.</summary>
		public static int sqlite3_exec(sqlite3 db, string zSql, ref string errmsg)
		{
			int rc = raw.sqlite3_exec(db.handle, zSql);
			errmsg = rc == SQLITE_OK ? null : sqlite3_errmsg(db);
			return rc;
		}

		/// <summary>Prepares the first statement of the text; on an error ppStmt is null.</summary>
		public static int sqlite3_prepare_v2(sqlite3 db, string zSql, out Vdbe ppStmt)
		{
			sqlite3_stmt stmt;
			int rc = raw.sqlite3_prepare_v2(db.handle, zSql, out stmt);
			ppStmt = rc == SQLITE_OK && stmt != null ? new Vdbe { handle = stmt } : null;
			return rc;
		}

		/// <summary>As in SQLite, stepping no statement is a misuse and not a crash.</summary>
		public static int sqlite3_step(Vdbe pStmt)
		{
			return pStmt == null ? SQLITE_MISUSE : raw.sqlite3_step(pStmt.handle);
		}

		public static int sqlite3_reset(Vdbe pStmt)
		{
			return pStmt == null ? SQLITE_OK : raw.sqlite3_reset(pStmt.handle);
		}

		public static int sqlite3_finalize(Vdbe pStmt)
		{
			return pStmt == null ? SQLITE_OK : raw.sqlite3_finalize(pStmt.handle);
		}

		public static int sqlite3_bind_int(Vdbe pStmt, int i, int iValue)
		{
			return pStmt == null ? SQLITE_MISUSE : raw.sqlite3_bind_int(pStmt.handle, i, iValue);
		}

		public static int sqlite3_bind_int64(Vdbe pStmt, int i, long iValue)
		{
			return pStmt == null ? SQLITE_MISUSE : raw.sqlite3_bind_int64(pStmt.handle, i, iValue);
		}

		public static int sqlite3_bind_double(Vdbe pStmt, int i, double rValue)
		{
			return pStmt == null ? SQLITE_MISUSE : raw.sqlite3_bind_double(pStmt.handle, i, rValue);
		}

		/// <summary>The length and destructor arguments are taken for the callers' form; the whole text is bound.</summary>
		public static int sqlite3_bind_text(Vdbe pStmt, int i, string zData, int nData, object xDel)
		{
			if (pStmt == null)
				return SQLITE_MISUSE;
			return zData == null ? raw.sqlite3_bind_null(pStmt.handle, i) : raw.sqlite3_bind_text(pStmt.handle, i, zData);
		}

		public static int sqlite3_column_count(Vdbe pStmt)
		{
			return raw.sqlite3_column_count(pStmt.handle);
		}

		public static string sqlite3_column_name(Vdbe pStmt, int N)
		{
			return raw.sqlite3_column_name(pStmt.handle, N).utf8_to_string();
		}

		public static int sqlite3_column_type(Vdbe pStmt, int i)
		{
			return raw.sqlite3_column_type(pStmt.handle, i);
		}

		public static int sqlite3_column_int(Vdbe pStmt, int i)
		{
			return raw.sqlite3_column_int(pStmt.handle, i);
		}

		public static double sqlite3_column_double(Vdbe pStmt, int i)
		{
			return raw.sqlite3_column_double(pStmt.handle, i);
		}

		public static string sqlite3_column_text(Vdbe pStmt, int i)
		{
			return raw.sqlite3_column_text(pStmt.handle, i).utf8_to_string();
		}

		public static byte[] sqlite3_column_blob(Vdbe pStmt, int i)
		{
			return raw.sqlite3_column_blob(pStmt.handle, i).ToArray();
		}
	}
}
