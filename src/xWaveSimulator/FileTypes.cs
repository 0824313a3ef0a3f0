/*
 * Enums for the input file format and the stream encoding. StreamType values are not in sequence:
 * Miniseed is 1 and Compressed is 3.
 */
using System.Text;

namespace xWaveSimulator
{
    public enum  FileTypes
    {
        No_File = 0,
        Miniseed = 1,
        Ascii = 2
    }

    public enum StreamType
    {
        Uncompressed = 0,
        Compressed = 3,
        Miniseed = 1,

    }

}
