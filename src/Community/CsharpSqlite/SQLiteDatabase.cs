using System;

namespace Community.CsharpSqlite
{
	//! \brief An SQLite file: opened or created on open, statements run on it, and queries read through SQLiteDatabaseReader.

	public class SQLiteDatabase
	{
		private Sqlite3.sqlite3 db;
		private string LastError = string.Empty;

		public SQLiteDatabase()
		{
		}

		public SQLiteDatabase(string filename)
		{
			OpenDatabase(filename);
		}

        //----------------------------------------------------------------------

		/// <summary>
		/// Opens the file, creating it when it does not exist; throws when it cannot be opened.
		/// </summary>
		public void OpenDatabase(string filename)
		{
			Sqlite3.sqlite3 handle;
			if (Sqlite3.sqlite3_open(filename, out handle) != Sqlite3.SQLITE_OK)
			{
				LastError = Sqlite3.sqlite3_errmsg(handle);
				Sqlite3.sqlite3_close(handle);
				throw new Exception("Error opening database " + filename + " : " + LastError);
			}
			db = handle;
		}

        //----------------------------------------------------------------------

		/// <summary>
		/// The open connection, null once closed.
		/// </summary>
		public Sqlite3.sqlite3 Connection()
		{
			return db;
		}

        //----------------------------------------------------------------------

		public void CloseDatabase()
		{
			if (db != null)
			{
				Sqlite3.sqlite3_close(db);
				db = null;
			}
		}

        //----------------------------------------------------------------------

		/// <summary>
		/// Runs every ';'-separated statement of the text; throws with SQLite's message when one fails.
		/// </summary>
		public void ExecuteNonQuery(string query)
		{
			string error = null;
			if (Sqlite3.sqlite3_exec(db, query, ref error) != Sqlite3.SQLITE_OK)
			{
				LastError = error;
				throw new Exception("Error with executing non-query : " + query + " : " + LastError);
			}
		}

        //----------------------------------------------------------------------

		/// <summary>
		/// Prepares the statement for binding and reading. A statement that does not prepare, such as a
		/// query on a table that does not exist yet, gives a reader that reads no row.
		/// </summary>
		public SQLiteDatabaseReader ExecuteQuery(string query)
		{
			Sqlite3.Vdbe vm;
			if (Sqlite3.sqlite3_prepare_v2(db, query, out vm) != Sqlite3.SQLITE_OK)
			{
				LastError = Sqlite3.sqlite3_errmsg(db);
				UnityEngine.Debug.LogWarning("SQLiteDatabase : " + LastError + " in " + query);
			}
			return new SQLiteDatabaseReader(vm);
		}
	}
}
