/*
 * Runs the controller end to end against Plc: Connect options, the options AddVariable checks, and
 * how Value turns each S7 type into PLC bytes. Several tests write through one variable and then
 * read the same bytes through another variable of Type=Byte or Word at the same address, so the
 * byte layout is checked as well as the round trip. Counters and timers are read-only through the
 * controller. Their test therefore fills them through a Plc opened directly on the same IP before
 * connecting.
 */
using System;
using ORiN2.ManagedCaoProvBase;
using S7.Net;
using Xunit;

namespace CaoProv.SIEMENS.S7NetPlus.Tests
{
    /// <summary>
    /// Drives CaoManagedProvController as the CAO engine does: Connect, AddVariable, Value. The PLC
    /// stand-in's memory is per IP address and process-wide, so each test takes its own address.
    /// </summary>
    public class ControllerTests
    {
        private static CaoManagedProvController Connect(string ip)
        {
            CaoManagedProvController controller = new CaoManagedProvController();
            // Plc keeps only the IP it is given, so the memory a test sees is chosen by ip alone.
            controller.Connect("S7", "Conn=eth:" + ip + ", CPUType=S71200, Rack=0, Slot=1");
            return controller;
        }

        [Fact]
        public void Connect_VariableRoundTrips_AndDisconnectDropsTheLink()
        {
            CaoManagedProvController controller = Connect("127.0.0.1");
            CaoManagedProvVariableBase variable = controller.AddVariable("Counts", "DataType=DataBlock, DBNo=1, Type=Int, Address=0, Elem=3");
            variable.Value = new object[] { 1, -2, 3 };
            // Ints written as an object array come back as short[] for Type=Int.
            Assert.Equal(new short[] { 1, -2, 3 }, variable.Value);

            controller.Disconnect();
            Assert.Null(controller.GetS7NetPlus());
        }

        /// <summary>
        /// Only an Ethernet Conn is accepted: the com and udp forms both give "Invalid CONN
        /// option.", and a missing CPUType or a non-numeric Rack each have their own message.
        /// </summary>
        [Theory]
        [InlineData("Conn=eth:127.0.0.2, Rack=0, Slot=1", "CPUType not exists.")]
        [InlineData("Conn=com:1, CPUType=S71200", "Invalid CONN option.")]
        [InlineData("Conn=udp:127.0.0.2, CPUType=S71200", "Invalid CONN option.")]
        [InlineData("Conn=eth:127.0.0.2, CPUType=S71200, Rack=x", "Invalid Rack.")]
        public void Connect_RefusesBadOptions(string option, string message)
        {
            CaoManagedProvController controller = new CaoManagedProvController();
            ArgumentException e = Assert.Throws<ArgumentException>(() => controller.Connect("S7", option));
            Assert.Equal(message, e.Message);
            // A failed Connect is expected to leave no Plc behind.
            Assert.Null(controller.GetS7NetPlus());
        }

        [Fact]
        public void IntArray_IsStoredBigEndian()
        {
            CaoManagedProvController controller = Connect("127.0.0.3");
            controller.AddVariable("Ints", "DBNo=2, Type=Int, Address=4, Elem=3").Value = new object[] { "1", "-2", "3" };
            // The strings "1", "-2" and "3" are accepted as numbers. At byte 4 of DB2 they become
            // the words 0x0001, 0xFFFE and 0x0003, high byte first, as the Byte view of the same
            // six bytes shows.
            Assert.Equal(new byte[] { 0x00, 0x01, 0xFF, 0xFE, 0x00, 0x03 }, controller.AddVariable("Bytes", "DBNo=2, Type=Byte, Address=4, Elem=6").Value);
        }

        [Fact]
        public void RealAndLReal_RoundTrip()
        {
            CaoManagedProvController controller = Connect("127.0.0.4");
            CaoManagedProvVariableBase real = controller.AddVariable("Real", "DataType=Memory, Type=Real, Address=0");
            // The LReal at address 4 starts right after the four-byte Real at 0, so the two don't
            // overlap. 1e300 checks a value far outside float range.
            CaoManagedProvVariableBase lreal = controller.AddVariable("LReal", "DataType=Memory, Type=LReal, Address=4, Elem=2");
            real.Value = 1.5f;
            lreal.Value = new double[] { -2.25, 1e300 };
            Assert.Equal(1.5f, real.Value);
            Assert.Equal(new double[] { -2.25, 1e300 }, lreal.Value);
        }

        [Fact]
        public void Bools_LeaveNeighbouringBitsAlone()
        {
            CaoManagedProvController controller = Connect("127.0.0.5");
            CaoManagedProvVariableBase bytes = controller.AddVariable("Bytes", "DataType=Output, Type=Byte, Address=10, Elem=2");
            bytes.Value = new byte[] { 0xFF, 0xFF };
            // Bit 3 of byte 10 and bits 6 to 9, which run on into byte 11, are written over bytes
            // that were set to 0xFF.
            CaoManagedProvVariableBase bit = controller.AddVariable("Bit", "DataType=Output, Type=Bool, Address=10.3");
            CaoManagedProvVariableBase bits = controller.AddVariable("Bits", "DataType=Output, Type=Bool, Address=10.6, Elem=4");

            bit.Value = false;
            bits.Value = new object[] { false, true, false, true };

            // 0xFF with bit 3 cleared is 0xF7, and clearing bit 6 gives 0xB7 while bit 7 stays
            // set. In byte 11, bit 0 is cleared, giving 0xFE, and bit 1 stays set.
            Assert.Equal(new byte[] { 0xB7, 0xFE }, bytes.Value);
            Assert.Equal(false, bit.Value);
            Assert.Equal(new bool[] { false, true, false, true }, bits.Value);
        }

        [Fact]
        public void Strings_KeepTheirMaximumLength_AndRefuseLongerText()
        {
            CaoManagedProvController controller = Connect("127.0.0.6");
            // The maximum lengths, 5 for the String at DB3.0 and 4 for the WString at DB3.20, are
            // written first as headers, and the later checks show that the string writes keep
            // them.
            controller.AddVariable("Max", "DBNo=3, Type=Byte, Address=0").Value = 5;
            controller.AddVariable("WMax", "DBNo=3, Type=Word, Address=20").Value = 4;
            CaoManagedProvVariableBase text = controller.AddVariable("Text", "DBNo=3, Type=String, Address=0");
            CaoManagedProvVariableBase wtext = controller.AddVariable("WText", "DBNo=3, Type=WString, Address=20");

            text.Value = "abc";
            wtext.Value = "Ωmeg";

            Assert.Equal("abc", text.Value);
            Assert.Equal("Ωmeg", wtext.Value);
            // The header keeps the maximum 5, then holds the current length 3, then the first
            // character.
            Assert.Equal(new byte[] { 5, 3, (byte)'a' }, controller.AddVariable("Head", "DBNo=3, Type=Byte, Address=0, Elem=3").Value);
            Assert.Equal((ushort)4, controller.AddVariable("WHead", "DBNo=3, Type=Word, Address=20").Value);
            // Text longer than the maximum (6 over 5, and 5 over 4) throws
            // IndexOutOfRangeException, and the read after it shows "abc" is still in place.
            Assert.Throws<IndexOutOfRangeException>(() => text.Value = "abcdef");
            Assert.Throws<IndexOutOfRangeException>(() => wtext.Value = "abcde");
            Assert.Equal("abc", text.Value);
        }

        [Fact]
        public void CharArray_PadsWithZeros_AndReadsBackTrimmed()
        {
            CaoManagedProvController controller = Connect("127.0.0.7");
            CaoManagedProvVariableBase chars = controller.AddVariable("Chars", "DBNo=4, Type=CharArray, Address=0, Elem=5");
            // Bytes filled with 9 beforehand show that the write zeroes the unused tail instead of
            // leaving the old bytes.
            controller.AddVariable("Bytes", "DBNo=4, Type=Byte, Address=0, Elem=5").Value = new byte[] { 9, 9, 9, 9, 9 };

            chars.Value = "ab";

            Assert.Equal(new byte[] { (byte)'a', (byte)'b', 0, 0, 0 }, controller.AddVariable("Check", "DBNo=4, Type=Byte, Address=0, Elem=5").Value);
            Assert.Equal("ab", chars.Value);
            // Six characters in a five-element CharArray throw ArgumentException, unlike the
            // IndexOutOfRangeException of an overlong String.
            Assert.Throws<ArgumentException>(() => chars.Value = "abcdef");
        }

        [Fact]
        public void Value_OfAnotherLengthThanElemIsRefused()
        {
            CaoManagedProvController controller = Connect("127.0.0.8");
            CaoManagedProvVariableBase ints = controller.AddVariable("Ints", "DBNo=5, Type=DInt, Address=0, Elem=2");
            // With Elem=2, both three elements and a single scalar are refused.
            Assert.Throws<ArgumentException>(() => ints.Value = new object[] { 1, 2, 3 });
            Assert.Throws<ArgumentException>(() => ints.Value = 1);
        }

        [Fact]
        public void CountersAndTimers_AreReadFromThePlc_AndAreReadOnly()
        {
            Plc plc = new Plc(CpuType.S71200, "127.0.0.9", 0, 1);
            plc.Open();
            // Counters take two bytes each, so these four bytes are counters 2 and 3: 0x002A is 42
            // and 0x0100 is 256.
            plc.WriteBytes(DataType.Counter, 0, 2, new byte[] { 0x00, 0x2A, 0x01, 0x00 });
            // Timer word 0x2123 has time base 2, which is 1 s, times BCD 123, giving 123.0; 0x1015
            // has base 1, which is 0.1 s, times 15, giving 1.5.
            plc.WriteBytes(DataType.Timer, 0, 5, new byte[] { 0x21, 0x23, 0x10, 0x15 });
            CaoManagedProvController controller = Connect("127.0.0.9");
            CaoManagedProvVariableBase counter = controller.AddVariable("C2", "DataType=Counter, Address=2");
            CaoManagedProvVariableBase timers = controller.AddVariable("T5", "DataType=Timer, Address=5, Elem=2");

            Assert.Equal((ushort)42, counter.Value);
            Assert.Equal(new ushort[] { 42, 256 }, controller.AddVariable("C2x2", "DataType=Counter, Address=2, Elem=2").Value);
            Assert.Equal(new double[] { 123.0, 1.5 }, timers.Value);
            // Writing either a counter or a timer throws NotSupportedException.
            Assert.Throws<NotSupportedException>(() => counter.Value = 1);
            Assert.Throws<NotSupportedException>(() => timers.Value = new object[] { 1.0, 2.0 });
        }

        /// <summary>
        /// Each bad option has its own message; the bit number 8 in Address=3.8 is refused.
        /// </summary>
        [Theory]
        [InlineData("DBNo=1, Type=Foo, Address=0", "Invalid Type.")]
        [InlineData("DBNo=1, Type=Bool, Address=3.8", "Invalid Address.")]
        [InlineData("DBNo=x, Type=Int, Address=0", "Invalid DBNo.")]
        [InlineData("DataType=Foo, Type=Int, Address=0", "Invalid data type.")]
        public void AddVariable_RefusesBadOptions(string option, string message)
        {
            CaoManagedProvController controller = Connect("127.0.0.10");
            ArgumentException e = Assert.Throws<ArgumentException>(() => controller.AddVariable("Bad", option));
            Assert.Equal(message, e.Message);
        }

        [Fact]
        public void SystemVariables_AreListedAndReadOnly()
        {
            CaoManagedProvController controller = Connect("127.0.0.11");
            // Only the two system names are listed, in this order.
            Assert.Equal(new string[] { "@MAKER_NAME", "@VERSION" }, controller.get_VariableNames(""));
            Assert.Equal("SIEMENS", controller.AddVariable("@MAKER_NAME", "").Value);
            CaoManagedProvVariableBase version = controller.AddVariable("@VERSION", "");
            Assert.Equal(typeof(CaoManagedProvController).Assembly.GetName().Version.ToString(), version.Value);
            // System names match ignoring case, while an unknown name starting with @ throws
            // ArgumentException.
            Assert.Equal(version.Value, controller.AddVariable("@version", "").Value);
            Assert.Equal("SIEMENS", controller.AddVariable("@Maker_Name", "").Value);
            Assert.Throws<ArgumentException>(() => controller.AddVariable("@FOO", ""));
            // Writing a system variable throws NotImplementedException, unlike the
            // NotSupportedException that counters and timers give.
            Assert.Throws<NotImplementedException>(() => version.Value = "2.0");
        }
    }
}
