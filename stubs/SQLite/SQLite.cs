// Stands in for the SQLite plug-in's SQLiteDB and SQLiteQuery, handing on to Microsoft.Data.Sqlite.
using System;
using System.Text;
using Microsoft.Data.Sqlite;

public class SQLiteDB
{
	internal SqliteConnection connection;

	public void Open(string path)
	{
		connection = new SqliteConnection("Data Source=" + path);
		connection.Open();
	}

	public void Close()
	{
		connection.Dispose();
		connection = null;
	}
}

// Positional ? parameters are numbered (?1, ?2, ...) so Bind can fill them in order; Step() runs the statement on first call.
public class SQLiteQuery
{
	SqliteCommand command;
	SqliteDataReader reader;

	public SQLiteQuery(SQLiteDB db, string sql)
	{
		StringBuilder sb = new StringBuilder();
		char quote = '\0';
		int n = 0;
		foreach (char c in sql)
		{
			if (quote == '\0' && (c == '\'' || c == '"')) quote = c;
			else if (c == quote) quote = '\0';
			sb.Append(c);
			if (c == '?' && quote == '\0') sb.Append(++n);
		}
		command = db.connection.CreateCommand();
		command.CommandText = sb.ToString();
	}

	public void Bind(object value)
	{
		command.Parameters.AddWithValue("?" + (command.Parameters.Count + 1), value ?? DBNull.Value);
	}

	public bool Step()
	{
		if (reader == null) reader = command.ExecuteReader();
		return reader.Read();
	}

	int Column(string name)
	{
		int i = reader.GetOrdinal(name);
		return reader.IsDBNull(i) ? -1 : i;
	}

	public string GetString(string col) { int i = Column(col); return i < 0 ? null : reader.GetString(i); }
	public int GetInteger(string col) { return (int)GetLong(col); }
	public long GetLong(string col) { int i = Column(col); return i < 0 ? 0 : reader.GetInt64(i); }
	public double GetDouble(string col) { int i = Column(col); return i < 0 ? 0 : reader.GetDouble(i); }

	public void Release()
	{
		if (reader != null) reader.Dispose();
		command.Dispose();
	}
}
