// Stand-in for SQLite4Unity3d: hands on to sqlite-net-pcl (namespace SQLite); a [PrimaryKey]/[AutoIncrement] key must be named Id.
using System;
using System.Reflection;
using SQLite;

namespace SQLite4Unity3d
{
    [Flags]
    public enum SQLiteOpenFlags { ReadOnly = 1, ReadWrite = 2, Create = 4 }
    public class SQLiteConnection : SQLite.SQLiteConnection
    {
        public SQLiteConnection(string databasePath, SQLiteOpenFlags openFlags, bool storeDateTimeAsTicks = false) : base(databasePath, (SQLite.SQLiteOpenFlags)openFlags, storeDateTimeAsTicks) { }
        void Map(Type type)
        {
            MemberInfo[] id = type.GetMember("Id", BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            CreateFlags flags = CreateFlags.None;
            if (id.Length > 0 && id[0].IsDefined(typeof(PrimaryKeyAttribute), true)) flags |= CreateFlags.ImplicitPK;
            if (id.Length > 0 && id[0].IsDefined(typeof(AutoIncrementAttribute), true)) flags |= CreateFlags.AutoIncPK;
            GetMapping(type, flags);
        }
        public int CreateTable<T>() { Map(typeof(T)); return (int)base.CreateTable<T>(); }
        public new int Insert(object obj) { Map(obj.GetType()); return base.Insert(obj); }
        public new System.Collections.Generic.List<T> Query<T>(string query, params object[] args) where T : new() { Map(typeof(T)); return base.Query<T>(query, args); }
    }
    public class PrimaryKeyAttribute : SQLite.PrimaryKeyAttribute { }
    public class AutoIncrementAttribute : SQLite.AutoIncrementAttribute { }
}
