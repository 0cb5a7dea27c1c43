/// <summary>
/// Four public unsigned 32-bit fields, copied together by value on assignment.
/// </summary>
internal struct ABCDStruct
{
    public uint A;
    public uint B;
    public uint C;
    public uint D;
}
