/*
 * Tests core library types on their own: Timecode arithmetic, ordering and rounding; DataExchange
 * values taken once by key; CustomDataContainer reading and writing through two callbacks backed
 * by a dictionary of bytes by GUID; the VMKeyframeType values; and LogFile in memory, shown as a
 * dialog, and appending on disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ComTypes = System.Runtime.InteropServices.ComTypes;
using CalsaVel.Vegas;
using Xunit;

namespace CalsaVel.Vegas.Tests
{
    public class TimecodeTests
    {
        [Fact]
        public void ArithmeticAndOrderWorkOnNanos()
        {
            // One unit is 100 ns: 1500 ms × 10,000 = 15,000,000.
            Timecode a = new Timecode(1500.0);          // ms
            Timecode b = Timecode.FromMilliseconds(500.0);
            Assert.Equal(15000000L, a.Nanos);
            Assert.Equal(2000.0, (a + b).ToMilliseconds());
            Assert.Equal(1000.0, (a - b).ToMilliseconds());
            // Operators and CompareTo order by Nanos, so 1500 ms equals FromSeconds(1.5).
            Assert.True(b < a && a > b && a >= Timecode.FromSeconds(1.5) && b <= a);
            Assert.Equal(1, a.CompareTo(b));
            Assert.Equal(0, a.CompareTo(Timecode.FromSeconds(1.5)));
            Assert.True(a == Timecode.FromNanos(15000000L));
            Assert.True(a != b);
            // Comparing with null gives false rather than throwing.
            Assert.False(a == null);
        }

        [Fact]
        public void ConversionsRoundToNearestTick()
        {
            // 0.00004 ms is 0.4 ticks: rounds down; 0.00006 ms rounds up
            Assert.Equal(0L, Timecode.FromMilliseconds(0.00004).Nanos);
            Assert.Equal(1L, Timecode.FromMilliseconds(0.00006).Nanos);
            Assert.Equal(10000000L, Timecode.FromSeconds(1.0).Nanos);
        }
    }

    public class DataExchangeTests
    {
        [Fact]
        public void ValuesAreTakenOnceByTheirKey()
        {
            DataExchange exchange = new DataExchange();
            // Each value is stored under its key together with its type.
            exchange.AddInt("count", 7);
            exchange.AddString("name", "clip");
            exchange.AddDouble("rate", 29.97);

            int count; string name; double rate;
            // GetAndRemove hands back the value and removes it, so a second take of the same key
            // misses.
            exchange.GetAndRemoveInt("count", out count);
            exchange.GetAndRemoveString("name", out name);
            exchange.GetAndRemoveDouble("rate", out rate);
            Assert.Equal(7, count);
            Assert.Equal("clip", name);
            Assert.Equal(29.97, rate);

            // taken values are gone: the defaults come back
            exchange.GetAndRemoveInt("count", out count);
            exchange.GetAndRemoveString("name", out name);
            uint u; ulong ul; float f;
            exchange.GetAndRemoveUInt("none", out u);
            exchange.GetAndRemoveUInt64("none", out ul);
            exchange.GetAndRemoveFloat("none", out f);
            // Missing keys give defaults by type: -1 for int and float, an empty string, 0 for the
            // unsigned types.
            Assert.Equal(-1, count);
            Assert.Equal("", name);
            Assert.Equal(0u, u);
            Assert.Equal(0ul, ul);
            Assert.Equal(-1f, f);
        }

        [Fact]
        public void ReadingUnderAnotherTypeFails()
        {
            DataExchange exchange = new DataExchange();
            exchange.AddInt64("id", 5L);
            int value;
            // A long stored under id is not read as int: the take throws InvalidCastException
            // instead of converting.
            Assert.Throws<InvalidCastException>(() => exchange.GetAndRemoveInt("id", out value));
        }
    }

    public class CustomDataContainerTests
    {
        // a store behind the container, as the host keeps it: bytes by GUID
        private readonly Dictionary<Guid, byte[]> store = new Dictionary<Guid, byte[]>();

        private CustomDataContainer CreateContainer(int failCode = 0)
        {
            // The read callback copies stored bytes for a GUID into the given stream and returns
            // 0, or 1 when nothing is stored, or failCode when set; the write callback reads cb
            // bytes from the stream into the store, and a null stream deletes the entry.
            return new CustomDataContainer(
                (id, stream) =>
                {
                    if (0 != failCode) return failCode;
                    byte[] data;
                    if (!store.TryGetValue(id, out data)) return 1; // S_FALSE: no data
                    // IntPtr.Zero asks for no written-byte count back.
                    stream.Write(data, data.Length, IntPtr.Zero);
                    return 0;
                },
                (id, cb, stream) =>
                {
                    if (null == stream) { store.Remove(id); return; }
                    byte[] data = new byte[(int)cb];
                    stream.Read(data, data.Length, IntPtr.Zero);
                    store[id] = data;
                });
        }

        [Fact]
        public void ObjectsAndBytesRoundTripByGuid()
        {
            CustomDataContainer container = CreateContainer();
            Guid objectID = Guid.NewGuid(), bytesID = Guid.NewGuid();
            container.SetObject(objectID, new List<string> { "a", "b" });
            // Offset 1, count 2 of {9, 8, 7, 6} stores only 8 and 7.
            container.SetBytes(bytesID, new byte[] { 9, 8, 7, 6 }, 1, 2);

            Assert.Equal(new List<string> { "a", "b" }, (List<string>)container.GetObject(objectID));
            Assert.Equal(new byte[] { 8, 7 }, container.GetBytes(bytesID));

            // After delete, and for a GUID never written, the read callback returns 1 and the
            // container gives null.
            container.DeleteData(bytesID);
            Assert.Null(container.GetBytes(bytesID));
            Assert.Null(container.GetObject(Guid.NewGuid()));
        }

        [Fact]
        public void BadArgumentsAndHostFailuresThrow()
        {
            CustomDataContainer container = CreateContainer();
            Assert.Throws<ArgumentNullException>(() => container.SetStream(Guid.NewGuid(), null, 4));
            Assert.Throws<ArgumentOutOfRangeException>(() => container.SetStream(Guid.NewGuid(), new MemoryStream(new byte[1]), 0));

            // Every read on this container returns the given nonzero code, which surfaces as a
            // COMException carrying that same code.
            CustomDataContainer failing = CreateContainer(unchecked((int)0x80004005));
            COMException e = Assert.Throws<COMException>(() => failing.GetBytes(Guid.NewGuid()));
            Assert.Equal(unchecked((int)0x80004005), e.ErrorCode);
        }
    }

    public class VideoMotionTypeTests
    {
        [Fact]
        public void KeyframeListTypesAreDistinct()
        {
            // the host keeps Position (0) and Mask (1) lists; None names neither
            Assert.Equal(3, new[] { VMKeyframeType.None, VMKeyframeType.Position, VMKeyframeType.Mask }.Distinct().Count());
        }
    }

    public class LogFileTests
    {
        [Fact]
        public void InMemoryLogKeepsItsTextAfterClose()
        {
            LogFile log = new LogFile();
            log.AddLogEntry("first");
            log.AddLogEntry("second");
            log.Close();
            Assert.Null(log.FilePath);
            // Each entry ends with a newline, and the text stays readable after Close; with no
            // path FilePath is null.
            Assert.Equal("first" + Environment.NewLine + "second" + Environment.NewLine, log.ReadLogText());
        }

        [Fact]
        public void ShowLogAsDialogShowsTheLogText()
        {
            LogFile log = new LogFile();
            log.AddLogEntry("rendered 3 files");
            string shown = null, caption = null;
            EventHandler idle = (sender, args) =>
            {
                // Runs when the modal dialog's loop goes idle: records the caption and the single
                // TextBox's text, then closes every open form, which ends ShowLogAsDialog;
                // OpenForms is copied first because closing changes it.
                foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                {
                    caption = form.Text;
                    shown = AllControls(form).OfType<TextBox>().Single().Text;
                    form.Close();
                }
            };
            Application.Idle += idle;
            try { log.ShowLogAsDialog("Render log"); }
            finally { Application.Idle -= idle; }
            Assert.Equal("Render log", caption);
            Assert.Equal(log.ReadLogText(), shown);
        }

        /// <summary>
        /// Depth-first walk of all nested controls, each parent before its children.
        /// </summary>
        private static IEnumerable<Control> AllControls(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandChild in AllControls(child))
                    yield return grandChild;
            }
        }

        [Fact]
        public void FileLogAppendsToEarlierSessions()
        {
            string path = Path.Combine(Path.GetTempPath(), "020log-" + Guid.NewGuid().ToString("N") + ".txt");
            try
            {
                // The first log is disposed before the second opens the same path, and the second
                // appends rather than overwrites.
                using (LogFile log = new LogFile(null, path))
                    log.AddLogEntry("session 1");
                using (LogFile log = new LogFile(null, path))
                {
                    log.AddLogEntry("session 2");
                    Assert.Equal("session 1" + Environment.NewLine + "session 2" + Environment.NewLine, log.ReadLogText());
                    Assert.Equal(path, log.FilePath);
                }
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
