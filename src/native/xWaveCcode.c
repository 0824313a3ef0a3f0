/*
 * xWaveCcode: the simulator's own native library, the start-up greeting and the sample
 * compressor used for compressed streams.
 *
 * Compressed layout, written into cbuf from offset on:
 * for each sample, in order, d = sample - previous sample and dd = d - previous d (before the
 * first sample both are 0), computed in 64 bits so they cannot overflow. dd is zigzag-mapped
 * to an unsigned number, z = (dd << 1) ^ (dd >> 63), so 0, -1, 1, -2, 2 ... become
 * 0, 1, 2, 3, 4 ... The z values go in blocks of 16 samples (the last block may be shorter).
 * A block is one byte w, the bit width of its largest z (0 when all are 0, at most 35 for
 * 32-bit samples), followed by its z values packed at w bits each, least significant bit
 * first, the block padded with 0 bits to a whole byte.
 * The sample count is not stored: the decoder takes it from the channels' SPS. To decode:
 * per block read w and the block's z values, dd = (z >> 1) ^ -(z & 1), d = previous d + dd,
 * sample = previous sample + d (kept as a 32-bit int).
 */
#include <stdint.h>
#include <stdio.h>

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
    int64_t prev = 0, prevd = 0;
    uint64_t z[16];
    uint32_t i, k, len;

    for (i = 0; i < count; i += len)
    {
        uint64_t max = 0, acc = 0;
        int w = 0, bits = 0;
        uint8_t *out = cbuf + offset + n;

        len = count - i < 16 ? count - i : 16;
        for (k = 0; k < len; k++)
        {
            int64_t d = (int64_t)values[i + k] - prev;
            int64_t dd = d - prevd;

            prev = values[i + k];
            prevd = d;
            z[k] = dd < 0 ? ~((uint64_t)dd << 1) : (uint64_t)dd << 1;
            max |= z[k];
        }
        while ((max >> w) != 0)
        {
            w++;
        }

        n += 1 + ((uint64_t)w * len + 7) / 8;
        if (n >= limit)
        {
            return 0;
        }
        *out++ = (uint8_t)w;
        for (k = 0; k < len; k++)
        {
            acc |= z[k] << bits;
            for (bits += w; bits >= 8; bits -= 8)
            {
                *out++ = (uint8_t)acc;
                acc >>= 8;
            }
        }
        if (bits > 0)
        {
            *out = (uint8_t)acc;
        }
    }
    return (uint32_t)n;
}
