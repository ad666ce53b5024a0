/*
 * LiteDB store of ping times with a 10-day history: each StorePing, serialized by a lock, deletes
 * pings older than ten days and then inserts the new one.
 */
using System;
using System.Reactive.Concurrency;

using Ixnotro.Storage.Interfaces.Types;

using LiteDB;

using UtilsCommon;

using Loggers;

namespace Ixnotro.Storage.DataBase
{
	public class HostConnectionDb : EntityDb, 
        IConnectionDb
	{
		/// <summary>
		/// 300 MiB, that is 314,572,800 bytes.
		/// </summary>
		public const long LimitMaxSize = 1024 * 1024 * 300;

        public const int HistoryLength = 10;
        private readonly object _sync = new object();

		public HostConnectionDb(string dbName, string dbPath)
		{
			CreateDatabase(dbPath, dbName, LimitMaxSize);
		}

        /// <summary>
        /// Called from the constructor; if indexing PTime fails, the error is logged and the
        /// database is still used.
        /// </summary>
        protected override void CreateDatabase(string path, string dbName, long limitMaxSize)
        {
            base.CreateDatabase(path, dbName, limitMaxSize);
            try
            {
                GetDB()
                    .GetCollection<Pings>()
                    .EnsureIndex(Pings.IndexName);
            }
            catch (Exception e)
            {
                e.Log();
            }
        }

        public void StorePing(DateTime time)
        {
	        lock (_sync)
	        {
		        StorePingSafe(time);
	        }
        }

        void StorePingSafe(DateTime time)
		{
			"Store ping".LogDebug1();
			try
			{
				// With UtcNow at day 20, pings before day 10 are deleted before the new one is
				// inserted; times are compared as GetPosix integers.
				var clearData = DateTime.UtcNow - TimeSpan.FromDays(10);

				var oldestPosix = clearData.GetPosix();

				var posix = time.GetPosix();

				var col = GetDB().GetCollection<Pings>();

				col.DeleteMany(p => p.PTime < oldestPosix);

                col.Insert(new Pings { PTime = posix });
            }
			catch (Exception ex)
			{
				ex.Log();
			}
		}
	}
}
