/*
 * Reads a miniSEED file through functions in miniSeed.dll and returns one sample array per source.
 * ReadMiniSeed calls ReadMiniSeedRecord until it sets a nonzero code. For each record it copies
 * the samples into managed memory, frees the native buffers and groups the samples by source name.
 * ReadMiniSeedWithMetadata requires every source to share the same sample rate and start time. It
 * pads all sources to the longest one and, when a non-empty .dxm file sits beside the data file,
 * applies a scale and offset per source read from JSON or from a list of numbers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Text.Json;

namespace xWaveSimulator.miniSeed
{
    internal static class Native
    {
        /// <summary>
        /// The library is loaded on the first call to any of these imports. If it cannot be found,
        /// that call throws DllNotFoundException.
        /// </summary>
        private const string DllName = "miniSeed.dll";

        /// <summary>
        /// ReadMiniSeed calls this repeatedly with the same pMsr and stops as soon as ret is
        /// nonzero.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        private static extern void ReadMiniSeedRecord([MarshalAs(UnmanagedType.LPStr)] string fullFileName, ref nint pMsr, ref int ret);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        private static extern void FreeMiniSeedRecord(ref nint pMsr);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        private static extern void FreeData(ref nint pData);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        private static extern void FreeCharData(ref nint chardata);

        /// <summary>
        /// Returns the sample count, a native sample buffer, the sample rate, the start time and a
        /// native source-name string. ReadMiniSeed releases both buffers with FreeData and
        /// FreeCharData.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        private static extern void GetMiniSeedRecordData(nint pMsr, ref int datalength, ref nint pData,
            ref double samprate, ref Int64 startTime, ref nint chardata);

        // 0 - no error,
        // 1 - miniSeed3 read failed,
        // 2 - samprate are not the same, 
        // 3 - start time are not the same.
        internal static (double[][]?, double, Int64, int) ReadMiniSeedWithMetadata(string fullFileName)
        {
            // The result is (per-source samples, sample rate, start time, code). On any nonzero
            // code the data is null and the rate and time are 0. Code 1 also covers a missing file
            // and a file with no records that hold samples, because ReadMiniSeed returns null in
            // both cases.
            var list = ReadMiniSeed(fullFileName);

            if (null == list || list.Length == 0)
            {
                return (null, 0, 0, 1);
            }

            var length = 0;
            double sampleRate = 0;
            Int64 startTime = 0;

            var data = new double[list.Length][];
            for (var i = 0; i < list.Length; i++)
            {
                // The first source sets the reference rate and start time, and length grows to the
                // longest source. With sources of 100 and 120 samples, both arrays get 120 entries
                // and the shorter one ends in 20 zeros.
                if (i == 0)
                {
                    sampleRate = list[i].SampleRate;
                    startTime = list[i].StartTime;
                    length = list[i].Length;
                }
                else
                {
                    // Sample rates are compared as exact doubles, so any difference at all gives
                    // code 2.
                    if (sampleRate != list[i].SampleRate)
                    {
                        return (null, 0, 0, 2);
                    }

                    if (startTime != list[i].StartTime)
                    {
                        return (null, 0, 0, 3);
                    }

                    if (length < list[i].Length)
                    {
                        length = list[i].Length;
                    }
                }
            }

            // The calibration file has the same path with a .dxm extension, so "data.mseed" pairs
            // with "data.dxm".
            var calFile = Path.ChangeExtension(fullFileName, ".dxm");
            // An empty calibration file counts as none.
            if (File.Exists(calFile) && new FileInfo(calFile).Length > 0)
            {
                double[] calibration;
                var root = new Root();
                root.calibration = new List<Calibration>();
                using (var sr = new StreamReader(calFile))
                {
                    var content = sr.ReadToEnd();
                    // A leading '{' selects JSON. Any other first character, including whitespace
                    // before a '{', sends the text to the number-list form.
                    if (content[0].ToString() == "{")
                    {
                        try
                        {
                            var dxmData = System.Text.Json.JsonSerializer.Deserialize<dxmMetaData>(content);
                            // Channel keys are the decimal index strings "0", "1" and so on. Entry
                            // j calibrates list[j] in ReadMiniSeed's order; a channel without an
                            // entry keeps scale 1 and offset 0.
                            for (int j = 0; j < list.Length; j++)
                            {
                                Calibration result = new Calibration { Scale = 1 };
                                if (dxmData.Calibration.TryGetValue(j.ToString(), out var entry))
                                {
                                    result.Offset = entry.Offset;
                                    result.Scale = entry.Scale;
                                }
                                root.calibration.Add(result);


                            }

                        }
                        catch (System.Text.Json.JsonException ex)
                        {
                            // Invalid JSON gives every source a scale of 1 and an offset of 0.
                            // Exceptions other than JsonException are not caught here.
                            for (int j = 0; j < list.Length; j++)
                            {
                                Calibration result = new Calibration();
                                result.Offset = 0;
                                result.Scale = 1;
                                root.calibration.Add(result);
                            }
                        }

                    }
                    else
                    {
                        // The list holds a scale and an offset for each source, in order.
                        // "2,0.5\n1,0" gives source 0 scale 2 and offset 0.5, and source 1 scale 1
                        // and offset 0. A '\r' left in a token still parses, because double.Parse
                        // allows trailing whitespace.
                        var tokens = new[] { ',', '\n' };
                        var xPart = content.Split(tokens);
                        // Drops the empty tokens, such as the one after a final newline. For
                        // example, "2,0.5\n" and "2,0.5" both give ["2", "0.5"].
                        xPart = xPart.Where(x => x.Trim().Length > 0).ToArray();

                        // The invariant culture makes '.' the decimal separator whatever the
                        // system locale is. The file needs at least two numbers per source, and
                        // any numbers after that are ignored.
                        calibration = xPart.Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                        for (int i = 0; i < list.Length; i++)
                        {
                            Calibration result = new Calibration();

                            result.Offset = calibration[i * 2 + 1];
                            result.Scale = calibration[i * 2];
                            root.calibration.Add(result);
                        }
                    }

                    // Applies x * Scale + Offset to every sample, including the zero padding. With
                    // scale 2 and offset 0.5, a sample of 3 becomes 6.5 and a padded 0 becomes
                    // 0.5.
                    for (var i = 0; i < list.Length; i++)
                    {
                        double[] item = list[i].ToArray(length);
                        if (item != null)
                        {
                            for (int j = 0; j < item.Length; j++)
                            {
                                item[j] = item[j] * root.calibration[i].Scale + root.calibration[i].Offset;
                            }
                            data[i] = item;
                        }
                    }
                }

            }
            else
            {
                // Without a calibration file, the samples are returned as read, padded to the
                // common length.
                for (var i = 0; i < list.Length; i++)
                {
                    double[] item = list[i].ToArray(length);
                    if (item != null)
                    {
                        for (int j = 0; j < item.Length; j++)
                        {
                            item[j] = item[j];
                        }
                        data[i] = item;
                    }
                }
            }
            
            return (data, sampleRate, startTime, 0);
        }

        /// <summary>
        /// Returns one MiniSeedData per distinct source name in the order of dic.Values. The .dxm
        /// entry j is applied to element j of that order. Returns null when the file is missing or
        /// no record produced samples.
        /// </summary>
        internal static MiniSeedData[]? ReadMiniSeed(string fullFileName)
        {
            if (!File.Exists(fullFileName))
            {
                return null;
            }

            var ret = 0;
            var pMsr = IntPtr.Zero;

            // Dictionary Key: SourceName; Value: Data
            var dic = new Dictionary<string, MiniSeedData>();

            // ret starts at 0, so the loop runs until ReadMiniSeedRecord sets a nonzero code.
            while (ret == 0)
            {
                ReadMiniSeedRecord(fullFileName, ref pMsr, ref ret);
                if (ret != 0)
                {
                    break;
                }

                var datalength = 0;
                var pData = IntPtr.Zero;
                var strPtr = IntPtr.Zero;
                var samprate = 0.0;
                Int64 startTime = 0;

                GetMiniSeedRecordData(pMsr, ref datalength, ref pData, ref samprate, ref startTime, ref strPtr);
                // The name is copied into a managed string before FreeCharData releases the native
                // one.
                var sourceName = Marshal.PtrToStringAnsi(strPtr);
                FreeCharData(ref strPtr);

                // Records without samples are skipped. Their source gets no entry unless another
                // record for it has samples.
                if (datalength <= 0 || pData == IntPtr.Zero)
                {
                    continue;
                }

                var data = new double[datalength];
                // Samples are copied into managed memory first, and then the native buffer is
                // released.
                Marshal.Copy(pData, data, 0, datalength);
                FreeData(ref pData);

                MiniSeedData? item = null;
                // A source's samples are joined in record order. The rate and start time of later
                // records for the same source are not checked.
                if (dic.TryGetValue(sourceName, out item))
                {
                    item.AppendData(data);
                }
                else
                {
                    item = new MiniSeedData(data, samprate, startTime);
                    dic.Add(sourceName, item);
                }
            }

            // Called once after the loop, with the pointer left by the last read.
            FreeMiniSeedRecord(ref pMsr);

            return dic.Count <= 0 ? null : dic.Values.ToArray();
        }
    }
}
