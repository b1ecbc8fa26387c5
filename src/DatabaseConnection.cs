using System.Collections.Generic;
using System.IO;
using System.Linq;
using SQLite4Unity3d;
using UnityEngine;

/// <summary>
/// One open SQLite database per file name, in the persistent data folder.
/// </summary>
public class DatabaseConnection
{
    private static readonly Dictionary<string, DatabaseConnection> open = new Dictionary<string, DatabaseConnection>();

    public SQLiteConnection Connection { get; private set; }

    private DatabaseConnection(string path, bool create)
    {
        SQLiteOpenFlags flags = create ? SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create : SQLiteOpenFlags.ReadWrite;
        Connection = new SQLiteConnection(path, flags);
    }

    public static DatabaseConnection GetConnection(string name, bool create)
    {
        DatabaseConnection db;
        if (!open.TryGetValue(name, out db))
        {
            db = new DatabaseConnection(Path.Combine(Application.persistentDataPath, name), create);
            open[name] = db;
        }
        return db;
    }

    private class TableName
    {
        public string name { get; set; }
    }

    /// <summary>
    /// Deletes the rows of every table, each through the game class it is made from; the tables stay.
    /// </summary>
    public void ClearDB()
    {
        foreach (TableName table in Connection.Query<TableName>("SELECT name FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite_%'"))
        {
            System.Type type = typeof(DatabaseConnection).Assembly.GetTypes().FirstOrDefault(t => t.Name == table.name);
            if (type != null) Connection.DeleteAll(Connection.GetMapping(type));
        }
    }
}
