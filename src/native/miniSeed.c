/*
 * miniSeed: the simulator's record reader for miniSEED files, a thin wrapper over libmseed 2
 * (Debian's libmseed-dev). Build: gcc -shared -fPIC -O2 -o libminiSeed.so miniSeed.c -lmseed
 * libmseed keeps the open file in ms_readmsr's static state, so one file is read at a time.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <libmseed.h>

/*
 * Reads the file's next record, with its samples, into *ppmsr. ret is 0 on success,
 * 1 at the end of the file and negative on an error (for example -2 for data that is not SEED).
 */
void ReadMiniSeedRecord(const char *path, MSRecord **ppmsr, int *ret)
{
    *ret = ms_readmsr(ppmsr, path, 0, NULL, NULL, 0, 1, 0);
}

/*
 * Gives the record's sample count, its samples as a new array of doubles (integer, float and
 * double encodings; otherwise count 0 and NULL), the sample rate, the start time (microseconds
 * since 1970) and a new "NET_STA_LOC_CHAN" source name.
 */
void GetMiniSeedRecordData(MSRecord *msr, int *count, double **data, double *samprate,
                           int64_t *startTime, char **name)
{
    char src[64];
    int64_t i;
    int64_t n = msr->numsamples;

    *samprate = msr->samprate;
    *startTime = msr->starttime;
    msr_srcname(msr, src, 0);
    *name = malloc(strlen(src) + 1);
    strcpy(*name, src);

    *count = 0;
    *data = NULL;
    if (n <= 0 || msr->datasamples == NULL ||
        (msr->sampletype != 'i' && msr->sampletype != 'f' && msr->sampletype != 'd'))
    {
        return;
    }
    *data = malloc(n * sizeof(double));
    for (i = 0; i < n; i++)
    {
        if (msr->sampletype == 'i')
        {
            (*data)[i] = ((int32_t *)msr->datasamples)[i];
        }
        else if (msr->sampletype == 'f')
        {
            (*data)[i] = ((float *)msr->datasamples)[i];
        }
        else
        {
            (*data)[i] = ((double *)msr->datasamples)[i];
        }
    }
    *count = (int)n;
}

/* Frees the samples from GetMiniSeedRecordData. */
void FreeData(double **data)
{
    free(*data);
    *data = NULL;
}

/* Frees the source name from GetMiniSeedRecordData. */
void FreeCharData(char **name)
{
    free(*name);
    *name = NULL;
}

/* Frees the record and closes the file, so the next read starts at the beginning again. */
void FreeMiniSeedRecord(MSRecord **ppmsr)
{
    ms_readmsr(ppmsr, NULL, 0, NULL, NULL, 0, 0, 0);
    *ppmsr = NULL;
}
