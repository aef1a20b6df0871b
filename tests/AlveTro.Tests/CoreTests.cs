/*
 * Tests the core library pieces: the instance key type, a list of key/value pairs searched by key,
 * the object serializer and the file-backed settings store built on it, the attribute readers over
 * driver types, and the driver loader's refusal paths. The file tests write under a folder named
 * by a fresh GUID, so each run starts with no file at that path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using EvvoMex.Rotator;
using EvvoMex.Utilities;
using Xunit;

namespace AlveTro.Tests
{
    public class CoreTests
    {
        [Fact]
        public void RotatorInstanceIsAKeyByGuidAndId()
        {
            // Equality must cover both the GUID and the id, and hashing must agree with it,
            // because the lookup below uses a separately constructed key.
            var guid = Guid.NewGuid();
            var map = new Dictionary<RotatorInstance, string> { [new RotatorInstance(guid, 1)] = "one" };
            Assert.Equal("one", map[new RotatorInstance(guid, 1)]);
            Assert.False(map.ContainsKey(new RotatorInstance(guid, 2)));
            Assert.False(map.ContainsKey(new RotatorInstance(Guid.NewGuid(), 1)));
            // Comparing with an object of another type returns false instead of throwing.
            Assert.False(new RotatorInstance(guid, 1).Equals("not an instance"));
            // Two default-constructed instances count as equal.
            Assert.Contains(new RotatorInstance(), new List<RotatorInstance> { new RotatorInstance() });
        }

        [Fact]
        public void KeyedListFindsRemovesAndMisses()
        {
            // Duplicate keys are allowed, and insertion order is kept.
            var list = new KeyedList<int, string>
            {
                new KeyValueSerial<int, string>(1, "a"),
                new KeyValueSerial<int, string>(1, "b"),
                new KeyValueSerial<int, string>(2, "c"),
            };
            // With key 1 stored twice, the lookup returns the first entry added.
            Assert.Equal("a", list.GetValue(1));
            // Each key is listed once, in first-seen order, even though key 1 appears twice.
            Assert.Equal(new List<int> { 1, 2 }, list.GetKeys());
            // Only the first entry for the key is removed, which is why "b" is found next.
            list.RemoveValue(1);
            Assert.Equal("b", list.GetValue(1));
            Assert.False(list.ContainsKey(3));
            // A missing key throws instead of returning a default value, for both lookup and
            // removal.
            Assert.Throws<KeyNotFoundException>(() => list.GetValue(3));
            Assert.Throws<KeyNotFoundException>(() => list.RemoveValue(3));
        }

        public class Sample
        {
            /// <summary>
            /// These defaults are what the settings store is expected to fall back to when it has
            /// no usable file.
            /// </summary>
            public string Name { get; set; } = "default";
            public int Port { get; set; } = 4237;
        }

        [Fact]
        public void FileSerializerRoundTripsStringsAndFiles()
        {
            // Round trip through text: an empty string reads back as null, and malformed text
            // raises FormatException.
            string text = new Sample { Name = "x", Port = 1 }.SerializeObject();
            Assert.Equal("x", FileSerializer.DeSerializeObject<Sample>(text).Name);
            Assert.Null(FileSerializer.DeSerializeObject<Sample>(""));
            Assert.Throws<FormatException>(() => FileSerializer.DeSerializeObject<Sample>("not base64!"));

            // The folder under the new GUID does not exist yet, so the test passes only if
            // SerializeObject creates it.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "s.xml");
            FileSerializer.SerializeObject(new Sample { Port = 8080 }, path);
            Assert.Equal(8080, FileSerializer.DeSerializeObjectFromFile<Sample>(path).Port);
            // Reading a missing file must fail, though any exception type is accepted.
            Assert.ThrowsAny<Exception>(() => FileSerializer.DeSerializeObjectFromFile<Sample>(path + ".missing"));
        }

        [Fact]
        public void FileSettingsStorageFallsBackToDefaults()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "settings.xml");
            // No file exists yet at this path, so Settings starts at the class defaults (port
            // 4237).
            var storage = new FileSettingsStorage<Sample>(path);
            Assert.Equal(4237, storage.Settings.Port);
            storage.Settings.Port = 9000;
            // Save writes the file that a second store on the same path then reads back.
            storage.Save();
            Assert.Equal(9000, new FileSettingsStorage<Sample>(path).Settings.Port);
            // Unparseable XML gives the defaults again instead of an exception.
            File.WriteAllText(path, "<broken");
            Assert.Equal(4237, new FileSettingsStorage<Sample>(path).Settings.Port);
        }

        /// <summary>
        /// Each attribute carries one value that is read back below; the GUID text is parsed into a
        /// Guid.
        /// </summary>
        [Description("desc"), DriverInfo("info"), DriverVersion("1"), DriverName("name"), FriendlyName("friendly"), DriverGuid("6B7F36F6-162A-462C-880A-9F646C63817B")]
        class Attributed { }

        [Fact]
        public void AttributeAccessReadsOrRefuses()
        {
            Assert.Equal("desc", AttributeAccess.GetDescription(typeof(Attributed)));
            Assert.Equal("info", AttributeAccess.GetDriverInfo(typeof(Attributed)));
            Assert.Equal("name", AttributeAccess.GetDriverName(typeof(Attributed)));
            Assert.Equal("friendly", AttributeAccess.GetFriendlyName(typeof(Attributed)));
            Assert.Equal(new Guid("6B7F36F6-162A-462C-880A-9F646C63817B"), AttributeAccess.GetDriverGuid(typeof(Attributed)));
            Assert.Equal("1", AttributeAccess.GetDriverVersion(typeof(Attributed)));
            // A type without the attributes throws FormatException, for the string readers and the
            // GUID reader alike.
            Assert.Throws<FormatException>(() => AttributeAccess.GetDescription(typeof(Sample)));
            Assert.Throws<FormatException>(() => AttributeAccess.GetDriverGuid(typeof(Sample)));
        }

        [Fact]
        public void DriverLoaderRefusesUnknownAndMissingPlugins()
        {
            // An unknown GUID is refused with DllNotFoundException. A GUID the loader recognises,
            // but whose assembly file is absent, raises FileNotFoundException naming that file and
            // is not listed among the loaded drivers.
            Assert.Throws<DllNotFoundException>(() => EvvoMex.DriverAccess.Rotator.GetInstance(Guid.NewGuid(), 0));
            var missing = Assert.Throws<FileNotFoundException>(() => EvvoMex.DriverAccess.Rotator.GetInstance(new Guid("D67CE938-29EB-47FF-A377-4F020B4E46F2"), 0));
            Assert.Contains("EvvoMex.AlveTroG1.Rotator.dll", missing.Message);
            Assert.DoesNotContain(EvvoMex.DriverAccess.Rotator.GetLoadedDriverInfo(), d => d.DriverGUID == new Guid("D67CE938-29EB-47FF-A377-4F020B4E46F2"));
        }
    }
}
