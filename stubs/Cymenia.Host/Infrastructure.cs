// Stand-in for the Cymenia POS host program (infrastructure and data): a plain stand-in with
// only the members that the plug-in calls; the host's database is a list kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Cymenia.Infrastructure
{
    public static class SystemTime
    {
        public static DateTime Now => DateTime.Now;
    }
}

namespace Cymenia.Infrastructure.Settings
{
    public static class LocalSettings
    {
        public static bool IsDarkTheme { get; set; }
        public static string MachineId { get; set; } = Environment.MachineName;
        public static string DocumentPath { get; set; } = AppDomain.CurrentDomain.BaseDirectory;
    }
}

namespace Cymenia.Infrastructure.Helpers
{
    public static class JsonHelper
    {
        public static T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}

namespace Cymenia.Persistance.Data
{
    public static class Dao
    {
        private static readonly List<object> Records = new List<object>();

        public static void Save(object entity)
        {
            lock (Records) Records.Add(entity);
        }

        public static IEnumerable<T> Query<T>()
        {
            lock (Records) return Records.OfType<T>().ToList();
        }
    }
}
