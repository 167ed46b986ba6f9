/*
 * Turns a connection option string into a ParamConnEth or ParamConnCom object. GetConnectOption
 * reads the keys Conn, Server, COM and Port in that order and sends each value through
 * ParseConnOption, which matches it against an Ethernet or a serial regular expression. It then
 * applies MyIP, MyPort and UDP to the Ethernet result. A uint bit mask shared across these steps
 * records which fields have already been given. Any key that sets a bit already present raises
 * HRES_OVERLOADING_OPTION, a missing destination raises HRES_NONE_OPTION, and parsed values start
 * from a clone of an optional default object.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO.Ports;
using System.Net;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using ORiN2.CAO.Provider.Utility;

namespace CaoProv.SIEMENS.S7NetPlus.ConnOptionParser
{
    /// <summary>
    /// ETH comes from an eth: prefix and is the only Type that the UDP key may still turn into TCP
    /// or UDP. The other values are fixed by a tcp:, udp: or com: prefix.
    /// </summary>
    public enum ConnType
    {
        COM,
        ETH,
        TCP,
        UDP
    }

    public static class ConnOptParser
    {
        /// <summary>
        /// These HRESULTs are raised through Marshal.ThrowExceptionForHR. The first is used when no
        /// destination was supplied or an Ethernet-only key comes without an Ethernet result. The
        /// second is used when a field is supplied twice.
        /// </summary>
        private static readonly int HRES_NONE_OPTION = unchecked((int)0x800706BF);
        private static readonly int HRES_OVERLOADING_OPTION = unchecked((int)0x800706BE);
        /// <summary>
        /// The pattern allows one to three digits per octet, so it admits values up to 999.
        /// IPAddress.TryParse rejects octets above 255, and the parse then ends in
        /// ArgumentException.
        /// </summary>
        private static readonly string STR_REGEX_IP = @"(\d{1,3})\.(\d{1,3})\.(\d{1,3})\.(\d{1,3})";
        private static readonly string STR_REGEX_NUM = @"\d+";
        private static readonly string STR_REGEX_FLOAT = @"([1-9]\d*|0)(\.\d+)?";
        private static readonly string STR_REGEX_ETH = string.Format(@"^(?<Type>eth|tcp|udp):(?<DstAddr>{0})(:(?<DstPort>{1})(:(?<SrcAddr>{0})(:(?<SrcPort>{1}))?)?)?$", STR_REGEX_IP, STR_REGEX_NUM);
        /// <summary>
        /// Accepts com:Port[:Baud[:Parity:DataBits:StopBits[:Flow]]]. Parity, data bits and stop
        /// bits appear together or not at all, data bits are 4 to 8 and flow is 0 to 3, e.g.
        /// com:3:9600:e:8:1.5:0.
        /// </summary>
        private static readonly string STR_REGEX_COM = string.Format(@"^com:(?<Port>{0})(:(?<BaudRate>{0})(:(?<Parity>n|o|e|m|s):(?<DataBits>[4-8]):(?<StopBits>{1})(:(?<Flow>[0-3]))?)?)?$", STR_REGEX_NUM, STR_REGEX_FLOAT);

        private const string LSTR_ETH = "eth";
        private const string LSTR_TCP = "tcp";
        private const string LSTR_UDP = "udp";
        private const string LSTR_COM = "com";

        /// <summary>
        /// Conn takes a full eth/tcp/udp/com string. Server and COM take only the part after the
        /// prefix, which GetConnectOption adds before parsing.
        /// </summary>
        private static string OPTION_KEY_CONN = "Conn";
        private static string OPTION_KEY_COM = "COM";
        private static string OPTION_KEY_SERVER = "Server";
        private static string OPTION_KEY_PORT = "Port";
        private static string OPTION_KEY_MYIP = "MyIP";
        private static string OPTION_KEY_MYPORT = "MyPort";
        private static string OPTION_KEY_UDP = "UDP";

        private static readonly Regex REGEX_ETH = new Regex(STR_REGEX_ETH, RegexOptions.IgnoreCase);
        private static readonly Regex REGEX_COM = new Regex(STR_REGEX_COM, RegexOptions.IgnoreCase);

        /// <summary>
        /// Set when the transport is already fixed: by a tcp: or udp: prefix, by a serial parse, or
        /// by the UDP key. While it is set, the UDP key cannot change the type.
        /// </summary>
        private static uint PARAM_TYPE = 0x80000000;

        /// <summary>
        /// Serial field bits occupy the low byte. An Ethernet parse sets this whole mask, so any
        /// later serial option collides with it.
        /// </summary>
        private static readonly uint PARAM_COM_MASK = 0xFF;
        private static readonly uint PARAM_COM_COMPORT = 0x01;
        private static readonly uint PARAM_COM_BAUDRATE = 0x02;
        private static readonly uint PARAM_COM_PARITY = 0x04;
        private static readonly uint PARAM_COM_DATABIT = 0x08;
        private static readonly uint PARAM_COM_STOPBIT = 0x10;
        private static readonly uint PARAM_COM_FLOW = 0x20;

        /// <summary>
        /// Ethernet field bits occupy the second byte. A serial parse sets this whole mask, so
        /// Server, MyIP, MyPort or an Ethernet-style Port given afterwards counts as a duplicate.
        /// </summary>
        private static readonly uint PARAM_ETH_MASK = 0xFF00;
        private static readonly uint PARAM_ETH_DESTIP = 0x0100;
        private static readonly uint PARAM_ETH_DESTPORT = 0x0200;
        private static readonly uint PARAM_ETH_SRCIP = 0x0400;
        private static readonly uint PARAM_ETH_SRCPORT = 0x0800;

        /// <summary>
        /// Each step may replace or modify result, and the object from the last step is returned,
        /// so the keys must be processed in this order. The destination check sits after Port
        /// because only then are all destination sources read. Throws ArgumentException for a null
        /// parser or for values that cannot be parsed.
        /// </summary>
        public static ParamConn GetConnectOption(OptionStringParser parser, ParamConn defParam = null)
        {
            if (parser == null)
            {
                throw new ArgumentException();
            }

            // Holds field bits across every key. Each key first parses into its own tmpFlag so an
            // overlap can be detected before the bits are merged.
            uint flag = 0x00;

            ParamConn result = null;

            // 規定メンバの取得
            if (parser.ContainsKey(OPTION_KEY_CONN))
            {
                uint tmpFlag = 0x00;
                result = ParseConnOption(parser.GetOption(OPTION_KEY_CONN), ref tmpFlag, defParam);

                // Conn is read first, while flag is still zero, so this check can only fire for
                // keys read later. The same pattern repeats for Server and COM.
                if ((flag & tmpFlag) > 0x00)
                {
                    Marshal.ThrowExceptionForHR(HRES_OVERLOADING_OPTION);
                }
                flag |= tmpFlag;
            }

            if (parser.ContainsKey(OPTION_KEY_SERVER))
            {
                uint tmpFlag = 0x00;
                result = ParseConnOption(string.Format("{0}:{1}", LSTR_ETH, parser.GetOption(OPTION_KEY_SERVER)), ref tmpFlag, defParam);

                if ((flag & tmpFlag) > 0x00)
                {
                    Marshal.ThrowExceptionForHR(HRES_OVERLOADING_OPTION);
                }
                flag |= tmpFlag;
            }

            if (parser.ContainsKey(OPTION_KEY_COM))
            {
                uint tmpFlag = 0x00;
                // COM is parsed as com:<value>. After an earlier Ethernet option, the Ethernet
                // mask set by this parse overlaps the DESTIP bit and the call throws.
                result = ParseConnOption(string.Format("{0}:{1}", LSTR_COM, parser.GetOption(OPTION_KEY_COM)), ref tmpFlag, defParam);

                if ((flag & tmpFlag) > 0x00)
                {
                    Marshal.ThrowExceptionForHR(HRES_OVERLOADING_OPTION);
                }
                flag |= tmpFlag;
            }

            // Any successful parse sets both bits, because each branch of ParseConnOption also
            // fills the other transport's mask. The test therefore asks only whether some
            // destination was given.
            var mask = PARAM_COM_COMPORT | PARAM_ETH_DESTIP;

            if (parser.ContainsKey(OPTION_KEY_PORT))
            {
                // With no destination yet, Port is taken as a serial port number. For example,
                // Port=3 alone gives COM port 3 with the remaining serial defaults.
                if ((flag & mask) != mask)
                {
                    uint tmpFlag = 0x00;
                    result = ParseConnOption(string.Format("{0}:{1}", LSTR_COM, parser.GetOption(OPTION_KEY_PORT)), ref tmpFlag, defParam);

                    if ((flag & tmpFlag) > 0x00)
                    {
                        Marshal.ThrowExceptionForHR(HRES_OVERLOADING_OPTION);
                    }
                    flag |= tmpFlag;
                }
                else
                {
                    if ((flag & PARAM_ETH_DESTPORT) > 0x00)
                    {
                        Marshal.ThrowExceptionForHR(HRES_OVERLOADING_OPTION);
                    }

                    ParamConnEth eth = result as ParamConnEth;
                    if (!(result is ParamConnEth))
                    {
                        // 取得済みオプション情報が無い
                        //  ← Endpointオプションで取得できるはずの規定メンバ（DestIP）がない
                        //  ※ Port オプションより Endpoint オプションを優先
                        Marshal.ThrowExceptionForHR(HRES_NONE_OPTION);
                    }

                    string str = parser.GetOption(OPTION_KEY_PORT);
                    if (string.IsNullOrEmpty(str))
                    {
                        throw new ArgumentException();
                    }

                    int num;
                    if (!int.TryParse(str, out num))
                    {
                        throw new ArgumentException();
                    }

                    // int.TryParse accepts a leading minus sign, so negative ports are refused
                    // here instead.
                    if (num < 0)
                    {
                        // 不正な値
                        throw new OverflowException();
                    }
                    eth.DestPort = num;
                    result = eth;
                    flag |= PARAM_ETH_DESTPORT;
                }
            }

            // 規定メンバが未設定
            // （eth オプションからも com オプションからも情報が取得できていない）
            if ((flag & mask) != mask)
            {
                Marshal.ThrowExceptionForHR(HRES_NONE_OPTION);
            }

            // Enthernat 特有のフラグチェック
            if (parser.ContainsKey(OPTION_KEY_MYIP))
            {
                // SRCIP is already set when the endpoint string gave a source address. It is also
                // set after any serial parse, which fills the whole Ethernet mask.
                if ((flag & PARAM_ETH_SRCIP) > 0x00)
                {
                    // 複数指定時はエラー
                    Marshal.ThrowExceptionForHR(HRES_OVERLOADING_OPTION);
                }

                ParamConnEth eth = result as ParamConnEth;
                if (!(result is ParamConnEth))
                {
                    // 取得済みオプション情報が無い＝Ethernet 情報を取得する前にローカル側IP/Port取得オプションが指定された
                    Marshal.ThrowExceptionForHR(HRES_NONE_OPTION);
                }

                IPAddress tmpIP;
                // IPAddress.TryParse also accepts IPv6 text here, which the endpoint pattern does
                // not.
                if (!IPAddress.TryParse(parser.GetOption(OPTION_KEY_MYIP), out tmpIP))
                {
                    throw new ArgumentException();
                }

                eth.SrcIP = tmpIP;
                result = eth;
                flag |= PARAM_ETH_SRCIP;
            }

            if (parser.ContainsKey(OPTION_KEY_MYPORT))
            {
                // Same rule as MyIP: a source port taken from the endpoint string, or a serial
                // parse, makes this key a duplicate.
                if ((flag & PARAM_ETH_SRCPORT) > 0x00)
                {
                    // 複数指定時はエラー
                    Marshal.ThrowExceptionForHR(HRES_OVERLOADING_OPTION);
                }

                ParamConnEth eth = result as ParamConnEth;
                if (!(result is ParamConnEth))
                {
                    // 取得済みオプション情報が無い＝Ethernet 情報を取得する前にローカル側IP/Port取得オプションが指定された
                    Marshal.ThrowExceptionForHR(HRES_NONE_OPTION);
                }

                int num;
                if (!int.TryParse(parser.GetOption(OPTION_KEY_MYPORT), out num))
                {
                    throw new ArgumentException();
                }

                if (num < 0)
                {
                    // 不正な値
                    throw new OverflowException();
                }
                eth.SrcPort = num;
                result = eth;
                flag |= PARAM_ETH_SRCPORT;
            }

            if (parser.ContainsKey(OPTION_KEY_UDP))
            {
                if ((flag & PARAM_TYPE) > 0x00)
                {
                    // すでに規定メンバで指定済みならエラー
                    Marshal.ThrowExceptionForHR(HRES_OVERLOADING_OPTION);
                }

                ParamConnEth eth = result as ParamConnEth;
                if (!(result is ParamConnEth))
                {
                    // 取得済みオプション情報が無い＝UDP 指定前に Enternget を指定していない
                    Marshal.ThrowExceptionForHR(HRES_NONE_OPTION);
                }

                bool tmpBool;
                // bool.TryParse accepts only True or False text, ignoring case. Values such as 1
                // or yes throw ArgumentException.
                if (!bool.TryParse(parser.GetOption(OPTION_KEY_UDP), out tmpBool))
                {
                    throw new ArgumentException();
                }

                eth.Type = tmpBool ? ConnType.UDP : ConnType.TCP;
                result = eth;
                flag |= PARAM_TYPE;
            }

            return result;
        }

        /// <summary>
        /// Wraps the raw option string in an OptionStringParser and delegates to the overload above
        /// with the same default.
        /// </summary>
        public static ParamConn GetConnectOption(string bstrSorce, ParamConn defParam = null)
        {
            return GetConnectOption(new OptionStringParser(bstrSorce), defParam);
        }

        /// <summary>
        /// Tries the Ethernet pattern first, then the serial one, and throws ArgumentException if
        /// neither matches. flag is only ORed and never cleared, so callers pass a fresh value.
        /// defParam supplies starting values for fields the string leaves out.
        /// </summary>
        private static ParamConn ParseConnOption(string strOpt, ref uint flag, ParamConn defParam = null)
        {
            if (string.IsNullOrEmpty(strOpt))
            {
                throw new ArgumentException();
            }

            // 前後の空白は削除
            string tmpStr = strOpt.Trim();

            var m = REGEX_ETH.Match(tmpStr);

            if (m.Success)
            {
                // Marks every serial bit as taken, so a later serial option collides with this
                // Ethernet result.
                flag |= PARAM_COM_MASK;

                ParamConnEth tmpEth;
                if (defParam == null)
                {
                    tmpEth = new ParamConnEth();
                }
                else
                {
                    // A default of the other subclass makes the as cast return null. The next
                    // check then falls back to a fresh object with built-in defaults.
                    tmpEth = defParam.Clone() as ParamConnEth;
                }

                if (tmpEth == null)
                {
                    tmpEth = new ParamConnEth();
                }

                // eth leaves PARAM_TYPE clear so the UDP key can choose the transport later. tcp
                // and udp fix it now.
                switch (m.Groups["Type"].Value.ToLower())
                {
                    case LSTR_ETH:
                        tmpEth.Type = ConnType.ETH;
                        break;

                    case LSTR_TCP:
                        tmpEth.Type = ConnType.TCP;
                        flag |= PARAM_TYPE;
                        break;

                    case LSTR_UDP:
                        tmpEth.Type = ConnType.UDP;
                        flag |= PARAM_TYPE;
                        break;

                    default:
                        // ここに来ることはないはず・・・
                        throw new ArgumentException();
                }

                IPAddress tmpIP;
                if (!IPAddress.TryParse(m.Groups["DstAddr"].Value, out tmpIP))
                {
                    // ここに来ることはないはず・・・
                    throw new ArgumentException();
                }
                tmpEth.DestIP = tmpIP;
                flag |= PARAM_ETH_DESTIP;

                // Optional groups that did not match give an empty string. Only the parts actually
                // present overwrite the default and set their bit.
                string tmpPort = m.Groups["DstPort"].Value;
                if (!string.IsNullOrEmpty(tmpPort))
                {
                    int tmpNum;
                    if (!int.TryParse(tmpPort, out tmpNum))
                    {
                        // ここに来ることはないはず・・・
                        throw new AggregateException();
                    }
                    tmpEth.DestPort = tmpNum;
                    flag |= PARAM_ETH_DESTPORT;
                }

                string tmpSrcAddr = m.Groups["SrcAddr"].Value;
                if (!string.IsNullOrEmpty(tmpSrcAddr))
                {
                    IPAddress retIP;
                    if (!IPAddress.TryParse(tmpSrcAddr, out retIP))
                    {
                        // ここに来ることはないはず・・・
                        throw new ArgumentException();
                    }
                    tmpEth.SrcIP = retIP;
                    flag |= PARAM_ETH_SRCIP;
                }

                string tmpSrcPort = m.Groups["SrcPort"].Value;
                if (!string.IsNullOrEmpty(tmpSrcPort))
                {
                    int tmpNum;
                    if (!int.TryParse(tmpSrcPort, out tmpNum))
                    {
                        // ここに来ることはないはず・・・
                        throw new AggregateException();
                    }
                    tmpEth.SrcPort = tmpNum;
                    flag |= PARAM_ETH_SRCPORT;
                }

                return tmpEth;
            }

            m = REGEX_COM.Match(tmpStr);

            if (m.Success)
            {
                // A serial result takes every Ethernet bit and the type bit, so later Ethernet
                // keys and UDP collide with it.
                flag |= PARAM_ETH_MASK;
                flag |= PARAM_TYPE;

                ParamConnCom tmpCom;
                if (defParam == null)
                {
                    tmpCom = new ParamConnCom();
                }
                else
                {
                    tmpCom = defParam.Clone() as ParamConnCom;
                }

                if (tmpCom == null)
                {
                    tmpCom = new ParamConnCom();
                }

                // COM で指定された場合はCOM
                tmpCom.Type = ConnType.COM;

                string tmpPort = m.Groups["Port"].Value;
                // The pattern requires the Port group, so this guards only against an empty
                // capture.
                if (string.IsNullOrEmpty(tmpPort))
                {
                    // 必須オプションが指定されていない
                    throw new ArgumentException();
                }

                int tmpNum;
                if (!int.TryParse(tmpPort, out tmpNum))
                {
                    // ここに来ることはないはず・・・
                    throw new ArgumentException();
                }
                // The number is stored as written, so com:3 gives PortNo 3.
                tmpCom.PortNo = tmpNum;
                flag |= PARAM_COM_COMPORT;

                string tmpBaud = m.Groups["BaudRate"].Value;
                if (!string.IsNullOrEmpty(tmpBaud))
                {
                    int tmpNum2;
                    if (!int.TryParse(tmpBaud, out tmpNum2))
                    {
                        // ここに来ることはないはず・・・
                        throw new AggregateException();
                    }
                    tmpCom.BaudRate = tmpNum2;
                    flag |= PARAM_COM_BAUDRATE;
                }

                string tmpParity = m.Groups["Parity"].Value;
                if (!string.IsNullOrEmpty(tmpParity))
                {
                    switch (tmpParity.ToLower())
                    {
                        case "n":
                            tmpCom.Parity = Parity.None;
                            break;

                        case "o":
                            tmpCom.Parity = Parity.Odd;
                            break;

                        case "e":
                            tmpCom.Parity = Parity.Even;
                            break;

                        case "m":
                            tmpCom.Parity = Parity.Mark;
                            break;

                        case "s":
                            tmpCom.Parity = Parity.Space;
                            break;

                        default:
                            // ここに来ることはないはず・・・
                            throw new ArgumentException();
                    }
                    flag |= PARAM_COM_PARITY;
                }

                string tmpDataBits = m.Groups["DataBits"].Value;
                if (!string.IsNullOrEmpty(tmpDataBits))
                {
                    int tmpNum2;
                    if (!int.TryParse(tmpDataBits, out tmpNum2))
                    {
                        // ここに来ることはないはず・・・
                        throw new AggregateException();
                    }
                    tmpCom.DataBits = tmpNum2;
                    flag |= PARAM_COM_DATABIT;
                }

                string tmpStopBits = m.Groups["StopBits"].Value;
                if (!string.IsNullOrEmpty(tmpStopBits))
                {
                    double tmpNum3;
                    // The regex takes a period as the decimal mark, so parse with the invariant culture.
                    if (!double.TryParse(tmpStopBits, NumberStyles.Float, CultureInfo.InvariantCulture, out tmpNum3))
                    {
                        // ここに来ることはないはず・・・
                        throw new AggregateException();
                    }

                    // Only 1, 1.5 and 2 map to a StopBits value. A value such as 0 or 2.5 matches
                    // the pattern but throws ArgumentException here.
                    if (tmpNum3 == 1.0)
                    {
                        tmpCom.StopBits = StopBits.One;
                    }
                    else if (tmpNum3 == 1.5)
                    {
                        tmpCom.StopBits = StopBits.OnePointFive;
                    }
                    else if (tmpNum3 == 2.0)
                    {
                        tmpCom.StopBits = StopBits.Two;
                    }
                    else
                    {
                        // ここに来ることはないはず・・・
                        throw new ArgumentException();
                    }
                    flag |= PARAM_COM_STOPBIT;
                }

                string tmpFlow = m.Groups["Flow"].Value;
                if (!string.IsNullOrEmpty(tmpFlow))
                {
                    int tmpNum2;
                    if (!int.TryParse(tmpFlow, out tmpNum2))
                    {
                        // ここに来ることはないはず・・・
                        throw new AggregateException();
                    }
                    // The pattern limits flow to 0 to 3, which the cast maps to Handshake None,
                    // XOnXOff, RequestToSend and RequestToSendXOnXOff.
                    tmpCom.Flow = (Handshake)tmpNum2;
                    flag |= PARAM_COM_FLOW;
                }

                return tmpCom;
            }

            // Reached when the text matches neither pattern. Examples are an unknown prefix, or
            // com:3:9600:n, where parity lacks its data bits and stop bits.
            throw new ArgumentException();
        }
    }

    /// <summary>
    /// Shared base for both parameter kinds. Its protected constructor means only subclasses are
    /// instantiated.
    /// </summary>
    public class ParamConn
    {
        public ConnType Type { get; set; }

        protected ParamConn()
        {
        }

        /// <summary>
        /// MemberwiseClone copies fields shallowly. A cloned ParamConnEth therefore shares its
        /// IPAddress instances with the default it came from.
        /// </summary>
        public virtual ParamConn Clone()
        {
            return MemberwiseClone() as ParamConn;
        }
    }

    public class ParamConnCom : ParamConn
    {
        /// <summary>
        /// Starting values used when no default is given: port 1, 38400 baud, no parity, 8 data
        /// bits, one stop bit and no flow control.
        /// </summary>
        public ParamConnCom()
        {
            Type = ConnType.COM;
            PortNo = 1;
            BaudRate = 38400;
            Parity = Parity.None;
            DataBits = 8;
            StopBits = StopBits.One;
            Flow = Handshake.None;
        }

        public int PortNo { get; set; }

        public int BaudRate { get; set; }

        public Parity Parity { get; set; }

        public int DataBits { get; set; }

        public StopBits StopBits { get; set; }

        public Handshake Flow { get; set; }

        /// <summary>
        /// Builds a Conn= string in the serial layout, so the defaults give
        /// Conn=COM:1:38400:n:8:1:0. StopBits.None and unlisted values print as 0.
        /// </summary>
        public override String ToString()
        {
            string tmpParity;
            switch (Parity)
            {
                case Parity.Odd:
                    tmpParity = "o";
                    break;
                case Parity.Even:
                    tmpParity = "e";
                    break;
                case Parity.Mark:
                    tmpParity = "m";
                    break;
                case Parity.Space:
                    tmpParity = "s";
                    break;
                case Parity.None: //same as default:
                default:
                    tmpParity = "n";
                    break;
            }

            string tmpStopBits;
            switch (StopBits)
            {
                case StopBits.One:
                    tmpStopBits = "1";
                    break;
                case StopBits.OnePointFive:
                    tmpStopBits = "1.5";
                    break;
                case StopBits.Two:
                    tmpStopBits = "2";
                    break;
                case StopBits.None: //same as default:
                default:
                    tmpStopBits = "0";
                    break;
            }

            return String.Format("Conn={0}:{1}:{2}:{3}:{4}:{5}:{6}", Type.ToString(), PortNo, BaudRate, tmpParity, DataBits, tmpStopBits, (int)Flow);
        }
    }

    public class ParamConnEth : ParamConn
    {
        /// <summary>
        /// Starting values: a loopback destination on port 102, source IPAddress.None and source
        /// port 0.
        /// </summary>
        public ParamConnEth()
        {
            Type = ConnType.ETH;
            DestIP = IPAddress.Loopback;
            DestPort = 102;
            SrcIP = IPAddress.None;
            SrcPort = 0;
        }

        public IPAddress DestIP { get; set; }

        public int DestPort { get; set; }

        public IPAddress SrcIP { get; set; }

        public int SrcPort { get; set; }

        public override String ToString()
        {
            return String.Format("Conn={0}:{1}:{2}:{3}:{4}", Type.ToString(), DestIP == null ? "null" : DestIP.ToString(), DestPort, SrcIP == null ? "null" : SrcIP.ToString(), SrcPort);
        }
    }
}
