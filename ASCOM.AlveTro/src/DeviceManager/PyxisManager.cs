using System;
using System.Collections.Generic;
using System.Linq;
using EvvoMex.Utilities;

namespace Pyxis.DeviceManager
{
    /// <summary>
    /// One stored rotator instance of the ASCOM driver: its key and its id.
    /// </summary>
    public class PyxisInstance
    {
        public int Key { get; set; }
        public Guid Id { get; set; }
    }

    /// <summary>
    /// Keeps the driver's rotator instances (key, Guid) in a file and one connection manager per
    /// key, whose device is that instance's simulator rotator. Key 0 is the default instance: it is
    /// created on first use and can never be removed.
    /// </summary>
    public static class PyxisManager
    {
        static string dataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Jalrobex\PyxisData\";
        internal static string instanceDataFileName = "ASCOMInstanceData.xml";

        static readonly object sync = new object();
        static readonly List<PyxisInstance> instances;
        static readonly KeyedList<int, IConnectionManager> rotators = new KeyedList<int, IConnectionManager>();

        static PyxisManager()
        {
            try
            {
                instances = FileSerializer.DeSerializeObjectFromFile<List<PyxisInstance>>(dataPath + instanceDataFileName);
            }
            catch
            {
                instances = new List<PyxisInstance>();
            }

            if (!instances.Any(o => o.Key == 0))
            {
                instances.Insert(0, new PyxisInstance { Key = 0, Id = Guid.NewGuid() });
                SaveInstances();
            }

            foreach (var instance in instances.OrderBy(o => o.Key))
            {
                rotators.Add(new KeyValueSerial<int, IConnectionManager>(instance.Key, CreateConnectionManager(instance.Key)));
            }
        }

        static IConnectionManager CreateConnectionManager(int key)
        {
            return new ConnectionManager(new AlveTro.Sim.Rotator(key));
        }

        static void SaveInstances()
        {
            FileSerializer.SerializeObject(instances.OrderBy(o => o.Key).ToList(), dataPath + instanceDataFileName);
        }

        /// <summary>
        /// The number of additional instances, the default one not counted.
        /// </summary>
        public static int Count
        {
            get { lock (sync) { return rotators.Count(o => o.Key != 0); } }
        }

        /// <summary>
        /// A copy of the instances ordered by key, so a caller may enumerate it while others change.
        /// </summary>
        public static KeyedList<int, IConnectionManager> GetRotators()
        {
            lock (sync)
            {
                var list = new KeyedList<int, IConnectionManager>();
                list.AddRange(rotators.OrderBy(o => o.Key));
                return list;
            }
        }

        public static IConnectionManager GetConnectionManager(int key)
        {
            lock (sync)
            {
                return rotators.GetValue(key);
            }
        }

        /// <summary>
        /// Adds an instance under the lowest free key above 0.
        /// </summary>
        public static void AddRotator(Guid id)
        {
            lock (sync)
            {
                var key = 1;
                while (rotators.ContainsKey(key)) key++;

                instances.Add(new PyxisInstance { Key = key, Id = id });
                SaveInstances();
                rotators.Add(new KeyValueSerial<int, IConnectionManager>(key, CreateConnectionManager(key)));
            }
        }

        public static void RemoveRotator(int key)
        {
            lock (sync)
            {
                if (key == 0)
                {
                    throw new InvalidOperationException("The default rotator cannot be removed.");
                }

                var manager = rotators.GetValue(key);
                rotators.RemoveValue(key);
                instances.RemoveAll(o => o.Key == key);
                SaveInstances();
                manager.Pyxis.Dispose();
            }
        }
    }
}
