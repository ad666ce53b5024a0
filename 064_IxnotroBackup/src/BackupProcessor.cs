/*
 * Keeps named string settings in a LiteDB file, with one document per name and the time of its
 * last write. Each public call opens the file, does its work and disposes the database, so no
 * connection is held between calls. Failures are logged and swallowed: reads then return null and
 * writes are lost.
 */
using System;
using System.IO;
using System.Linq;
using Loggers;
using LiteDB;
using UtilsDisposables;

namespace Ixnotro.Backup
{
    public class BackupProcessor
    {
        private readonly bool _isReadonly;
        private readonly string _connectionStr;

        public BackupProcessor(string dbName, string dbPath, bool isReadonly = false)
        {
            _isReadonly = isReadonly;
            _connectionStr = Path.Combine(dbPath, dbName);
            // A read-only processor skips creating the directory and the file.
            if (!isReadonly)
            {
                PrepareDb(dbName, dbPath);
            }
        }

        private void PrepareDb(string name, string path)
        {
            var filePath = Path.Combine(path, name);
            try
            {
                Directory.CreateDirectory(path);
                // Only a newly created file gets the index on ConfigName, and an existing file is
                // left untouched.
                if (!File.Exists(filePath))
                {
                    using (var db = new LiteDatabase(_connectionStr))
                    {
                        var collection = db.GetCollection<Configs>();
                        collection.EnsureIndex(Configs.ConfigNameName);
                    }
                }
            }
            catch (Exception e)
            {
                LoggerEx.Log($"File path: {filePath}");
                LoggerEx.Log(e);
            }
        }

        public ConfigModel[] GetConfigs()
        {
            try
            {
                using (var db = new LiteDatabase(_connectionStr))
                {
                    var list = db.GetCollection<Configs>().FindAll();
                    return list.Select(
                            i => i.Convert(),
                            e => LoggerEx.Log(e))
                        .ToArray();
                }
            }
            catch (Exception e)
            {
                LoggerEx.Log(e);
            }
            // Reached only after an exception has been logged.
            return null;
        }

        public string GetConfig(string name)
        {
            try
            {
                using (var db = new LiteDatabase(_connectionStr))
                {
                    var config = db.GetCollection<Configs>()
                        .FindOne(i => i.ConfigName == name);
                    // Null both when no entry has this name and when the read fails, so callers
                    // cannot tell the two apart.
                    return config?.Config;
                }
            }
            catch (Exception e)
            {
                LoggerEx.Log(e);
            }
            return null;
        }

        public void SetConfig(string name, string config)
        {
            try
            {
                using (var db = new LiteDatabase(_connectionStr))
                {
                    var col = db.GetCollection<Configs>();
                    // A name seen for the first time gets a fresh document that holds only that
                    // name.
                    var conf = col.FindOne(i => i.ConfigName == name) ?? new Configs { ConfigName = name };
                    conf.Config = config;
                    conf.ConfigTime = DateTime.UtcNow;
                    // Configs carries no id of its own, so an entry is replaced rather than updated.
                    col.DeleteMany(i => i.ConfigName == name);
                    // Deleting every match before the insert leaves a single document per name,
                    // even when earlier writes left duplicates.
                    col.Insert(conf);
                }
            }
            catch (Exception e)
            {
                LoggerEx.Log(e);
            }
        }
    }
}
