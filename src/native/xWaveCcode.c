/*
 * xWaveCcode: the simulator's own native library, the start-up greeting and the sample
 * compressor used for compressed streams.
 *
 * Compressed layout, written into cbuf from offset on:
 * for each sample, in order, d = sample - previous sample (the first sample's previous is 0),
 * computed in 64 bits so it cannot overflow. d is zigzag-mapped to an unsigned number,
 * z = (d << 1) ^ (d >> 63), so 0, -1, 1, -2, 2 ... become 0, 1, 2, 3, 4 ... Then z is
 * written as an unsigned LEB128 varint: 7 bits per byte, least significant group first, the
 * high bit (0x80) set on every byte but the last. A z below 128 takes one byte; any 32-bit
 * difference fits in 5 bytes.
 * The sample count is not stored. To decode: read a varint z, d = (z >> 1) ^ -(z & 1),
 * sample = previous + d (kept as a 32-bit int), until the returned byte count is used up.
 */
#include <stdint.h>
#include <stdio.h>
#include <string.h>

/* Prints that the native library is loaded. */
void helloFromC(void)
{
    printf("xWaveCcode: native library loaded.\n");
    fflush(stdout);
}

/*
 * Compresses count samples into cbuf from offset on and returns the bytes written. Returns 0
 * when the result would not be smaller than the raw samples (count * 4 bytes); then nothing
 * is written past cbuf[offset + count * 4 - 1].
 */
uint32_t Dorberen_Compress(const int32_t *values, uint32_t count, uint8_t *cbuf, uint8_t offset)
{
    uint64_t limit = (uint64_t)count * 4;
    uint64_t n = 0;
    int64_t prev = 0;
    uint8_t tmp[10];
    uint32_t i;

    for (i = 0; i < count; i++)
    {
        int64_t d = (int64_t)values[i] - prev;
        uint64_t z = d < 0 ? ~((uint64_t)d << 1) : (uint64_t)d << 1;
        int len = 0;

        prev = values[i];
        do
        {
            tmp[len] = (uint8_t)(z & 0x7F);
            z >>= 7;
            if (z != 0)
            {
                tmp[len] |= 0x80;
            }
            len++;
        } while (z != 0);

        if (n + len >= limit)
        {
            return 0;
        }
        memcpy(cbuf + offset + n, tmp, len);
        n += len;
    }
    return (uint32_t)n;
}
