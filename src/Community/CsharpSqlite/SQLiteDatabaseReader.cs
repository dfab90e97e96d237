/*
 * Wraps a prepared SQLite statement handle so callers can bind parameters in order, step the
 * statement and read each result row by column name. The Bind methods fill parameters left to
 * right through one shared counter. Execute or ReadNextRow then steps the statement, and
 * ReadNextRow copies the current row into a dictionary that Field and the indexer read. When a
 * step yields anything other than a row, ReadNextRow finalizes the handle through Cleanup, after
 * which the reader holds no statement.
 */
using System.Collections.Generic;

namespace Community.CsharpSqlite
{
	//! \brief For each column of a row that is returning data, an instance of this class is populated with the column's information (name, type, and value).

	public class SQLiteDatabaseReader
	{
		private Sqlite3.Vdbe vm;
		private int LastResult;
		/// <summary>
		/// Next parameter slot to bind. It starts at 1 because SQLite numbers statement parameters
		/// from 1, and Cleanup puts it back there.
		/// </summary>
		private int index = 1;
		private string LastError = string.Empty;
		/// <summary>
		/// Values of the most recently read row, keyed by column name; cleared at the start of
		/// every ReadNextRow.
		/// </summary>
		private Dictionary<string, object> row = new Dictionary<string, object>();

		public SQLiteDatabaseReader(Sqlite3.Vdbe Vm)
		{
			vm = Vm;
		}
		
        //----------------------------------------------------------------------

		public object Field(string fname)
		{
			// Throws KeyNotFoundException for a name missing from the current row, including a
			// NULL column, which ReadNextRow never stores.
			return row[fname];
		}

        //----------------------------------------------------------------------

		public object this[string fieldname]
		{
			get
			{
				return row[fieldname];
			}
		}

        //----------------------------------------------------------------------

		public int BindInteger(int bInteger)
		{
			// Each bind advances index whether or not it succeeded, so the Bind calls must follow
			// the statement's parameter order; 0 is SQLITE_OK.
			if ((LastResult = Sqlite3.sqlite3_bind_int(vm, this.index, bInteger)) == 0)
			{
				LastError = string.Empty;
			}
			else
			{
				// The previous message is embedded, so consecutive failures nest their text until
				// a success clears it.
				LastError = "Error " + LastError + "binding Integer [" + bInteger.ToString() + "]";
			}
			index++;
			return LastResult;
		}

        //----------------------------------------------------------------------
        
        public int BindDouble(double dValue)
        {
            if ((LastResult = Sqlite3.sqlite3_bind_double(vm, this.index, dValue)) == 0)
            {
                LastError = string.Empty;
            }
            else
            {
                LastError = "Error " + LastError + "binding Double [" + dValue.ToString() + "]";
            }
            index++;
            return LastResult;
        }

		//----------------------------------------------------------------------

		public int BindLong(long bLong)
		{
			if ((LastResult = Sqlite3.sqlite3_bind_int64(vm, this.index, bLong)) == 0)
			{
				LastError = string.Empty;
			}
			else
			{
				LastError = "Error " + LastError + "binding Long [" + bLong.ToString() + "]";
			}
			index++;
			return LastResult;
		}

        //----------------------------------------------------------------------

		public int BindText(string bText)
		{
			// A length of -1 has sqlite3_bind_text take the whole string.
			if ((LastResult = Sqlite3.sqlite3_bind_text(vm, this.index, bText, -1, null)) == 0)
			{
				LastError = string.Empty;
			}
			else
			{
				LastError = "Error " + LastError + "binding Text [" + bText + "]";
			}
			index++;
			return LastResult;
		}      

        //----------------------------------------------------------------------

		public int Execute()
		{
			// Steps once and returns the raw result code without finalizing, for statements whose
			// rows are not read.
			LastResult = Sqlite3.sqlite3_step(vm);
			return LastResult;
		}

        //----------------------------------------------------------------------

		public bool ReadNextRow()
		{
			int numCols, result;
            string fieldName;
            object[] fieldValues;
            int colType;

            if (row == null)
			{
                row = new Dictionary<string,object>();
			}
			row.Clear();

			// Only SQLITE_ROW carries data; done or error codes both end reading.
			if ((result = Sqlite3.sqlite3_step(vm)) == Sqlite3.SQLITE_ROW)
			{
				// First get column count and create object array for the column values
				numCols = Sqlite3.sqlite3_column_count(vm);                
				fieldValues = new object[numCols];
				// Loop thru all the columns and populate object array.
                for (int icol = 0; icol < numCols; icol++)
				{
                    fieldName = Sqlite3.sqlite3_column_name(vm, icol); // column name
                    colType = Sqlite3.sqlite3_column_type(vm, icol); // column type
                    // SQLITE_NULL columns match no case and are left out of row; two columns with
                    // the same name make Add throw ArgumentException.
                    switch (colType)
					{
						case Sqlite3.SQLITE_INTEGER:
							row.Add(fieldName , Sqlite3.sqlite3_column_int(vm, icol));
							break;
						case Sqlite3.SQLITE_FLOAT:
                            row.Add(fieldName, Sqlite3.sqlite3_column_double(vm, icol));							
							break;
						case Sqlite3.SQLITE_TEXT:
                            row.Add(fieldName, Sqlite3.sqlite3_column_text(vm, icol));							
							break;
						case Sqlite3.SQLITE_BLOB:
                            row.Add(fieldName, Sqlite3.sqlite3_column_blob(vm, icol));							
							break;
					}
				}
			}
			if ((result == Sqlite3.SQLITE_ROW) == false)
			{
				// "cleanup" automatically if no more rows
				Cleanup();
			}
			return (result == Sqlite3.SQLITE_ROW);
		}

        //----------------------------------------------------------------------

		public void Cleanup()
		{
			if (vm != null)
			{
				// Nulling vm afterwards lets Cleanup be called more than once without touching a
				// released handle.
				Sqlite3.sqlite3_reset(vm);
				Sqlite3.sqlite3_finalize(vm);
				vm = null;
			}
			index = 1;
		}
	}

    //----------------------------------------------------------------------
}
