/*
 * Base for LiteDB stores: opens a file named dbName.db in a given folder with a size cap, and can
 * close and delete that folder.
 */
using System;
using System.IO;

using LiteDB;

using UtilsCommon;

using Loggers;

namespace Ixnotro.Storage.DataBase
{
    public class EntityDb : IDisposable
    {
        string _dbPath;

        LiteDatabase _db;

        /// <summary>
        /// The folder is created first so LiteDB can create the file inside it; UTC_DATE makes
        /// stored dates read back as UTC.
        /// </summary>
        protected virtual void CreateDatabase(string path, string dbName, long limitMaxSize)
        {
            "Create DATABASE".LogDebug1();
            _dbPath = path;
            var dbPath = Path.Combine(path, dbName + ".db");
            Directory.CreateDirectory(_dbPath);
            $"data file: {dbPath}".LogDebug1();
            _db = new LiteDatabase(dbPath)
            {
                LimitSize = limitMaxSize
            };
            _db.Pragma("UTC_DATE", true);
        }

        protected LiteDatabase GetDB() => _db;

        /// <summary>
        /// The database is released before DeleteAll runs on the whole folder given to
        /// CreateDatabase; errors are logged, not thrown.
        /// </summary>
        public virtual void RemoveDb()
        {
            this.DoSafe(() =>
            {
                _db?.Dispose();
                _db = null;
                new DirectoryInfo(_dbPath).DeleteAll();
            }, e => e.Log());
        }

        public void Dispose()
        {
            _db?.Dispose();
            _db = null;
        }
    }
}
