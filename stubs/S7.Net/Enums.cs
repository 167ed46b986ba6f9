// Stand-in for the S7.Net library: the enumerations the provider uses. CpuType and DataType hold
// the names that users give as CPUType and DataType options.
namespace S7.Net
{
    public enum CpuType
    {
        S7200,
        Logo0BA8,
        S7300,
        S7400,
        S71200,
        S71500
    }

    /// <summary>
    /// Memory area of the PLC.
    /// </summary>
    public enum DataType
    {
        Input,
        Output,
        Memory,
        DataBlock,
        Timer,
        Counter
    }

    /// <summary>
    /// How Plc.Read decodes the bytes it reads.
    /// </summary>
    public enum VarType
    {
        Bit,
        StringEx,
        Timer,
        Counter
    }
}
