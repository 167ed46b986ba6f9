/*
 * Checks how ConnOptParser.GetConnectOption turns a connection option string into a ParamConnEth
 * or a ParamConnCom. Server with Port gives an Ethernet endpoint, Port alone gives a serial port,
 * and Conn together with Server is refused. MyIP, MyPort and UDP=true add to an Ethernet endpoint.
 * The long com form fills every serial field, and the text ToString gives parses back to the same
 * text.
 */
using System.Globalization;
using System.IO.Ports;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using CaoProv.SIEMENS.S7NetPlus.ConnOptionParser;
using Xunit;

namespace CaoProv.SIEMENS.S7NetPlus.Tests
{
    public class ConnOptParserTests
    {
        [Fact]
        public void Server_TakesItsPortFromPort()
        {
            ParamConnEth eth = Assert.IsType<ParamConnEth>(ConnOptParser.GetConnectOption("Server=127.0.0.5, Port=5000"));
            Assert.Equal(ConnType.ETH, eth.Type);
            Assert.Equal(IPAddress.Parse("127.0.0.5"), eth.DestIP);
            Assert.Equal(5000, eth.DestPort);
        }

        [Fact]
        public void Port_Alone_IsASerialPort()
        {
            ParamConnCom com = Assert.IsType<ParamConnCom>(ConnOptParser.GetConnectOption("Port=3:9600"));
            Assert.Equal(3, com.PortNo);
            Assert.Equal(9600, com.BaudRate);
        }

        [Fact]
        public void Conn_WithServer_IsRefusedAsARepeat()
        {
            COMException e = Assert.Throws<COMException>(() => ConnOptParser.GetConnectOption("Conn=eth:127.0.0.5, Server=127.0.0.6"));
            // The refusal is recognised by the COMException's error code, not by its message.
            Assert.Equal(unchecked((int)0x800706BE), e.ErrorCode);
        }

        [Fact]
        public void MyIPMyPortAndUdp_FollowAnEthernetEndpoint()
        {
            ParamConnEth eth = Assert.IsType<ParamConnEth>(ConnOptParser.GetConnectOption("Conn=eth:127.0.0.5, MyIP=127.0.0.9, MyPort=6000, UDP=true"));
            Assert.Equal(IPAddress.Parse("127.0.0.9"), eth.SrcIP);
            Assert.Equal(6000, eth.SrcPort);
            // UDP=true is expected to change Type to UDP while the result stays a ParamConnEth.
            Assert.Equal(ConnType.UDP, eth.Type);
        }

        [Fact]
        public void SerialForm_SetsEveryField()
        {
            // The fields after com: are port, baud rate, parity, data bits, stop bits and flow, in
            // that order; here e gives Even, 1.5 gives OnePointFive and 2 gives RequestToSend.
            ParamConnCom com = Assert.IsType<ParamConnCom>(ConnOptParser.GetConnectOption("Conn=com:3:9600:e:7:1.5:2"));
            Assert.Equal(ConnType.COM, com.Type);
            Assert.Equal(3, com.PortNo);
            Assert.Equal(9600, com.BaudRate);
            Assert.Equal(Parity.Even, com.Parity);
            Assert.Equal(7, com.DataBits);
            Assert.Equal(StopBits.OnePointFive, com.StopBits);
            Assert.Equal(Handshake.RequestToSend, com.Flow);
        }

        [Fact]
        public void SerialForm_ReadsOneAndAHalfStopBitsWhereTheDecimalMarkIsAComma()
        {
            CultureInfo saved = Thread.CurrentThread.CurrentCulture;
            // The de-DE culture writes decimals with a comma, so "1.5" must be read without the
            // current culture. The finally block puts the old culture back so later tests on this
            // thread are unaffected.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                ParamConnCom com = Assert.IsType<ParamConnCom>(ConnOptParser.GetConnectOption("Conn=com:3:9600:e:7:1.5:2"));
                Assert.Equal(StopBits.OnePointFive, com.StopBits);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = saved;
            }
        }

        [Theory]
        [InlineData("Conn=com:3:9600:e:7:1.5:2")]
        [InlineData("Conn=tcp:127.0.0.5:5000:127.0.0.9:6000")]
        public void ToString_ParsesBackToTheSameValues(string option)
        {
            // The test compares the text of the first parse with the text of the re-parse, so
            // ToString may differ from the input option as long as it parses back to itself.
            string text = ConnOptParser.GetConnectOption(option).ToString();
            Assert.Equal(text, ConnOptParser.GetConnectOption(text).ToString());
        }
    }
}
