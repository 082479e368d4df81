/* Stand-in for eHMTIoDriverLibrary.dll, the board's physical memory access library: MemRead32 and
 * MemWrite32 work on simulated 32-bit registers kept in a plain text file, one hex address and hex
 * value a line. The file is named by the environment variable EHMT_REGISTER_FILE (default
 * registers.txt in the working folder). Built as libeHMTIoDriverLibrary.so, which Mono loads for
 * "eHMTIoDriverLibrary.dll". */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>

#define MAX_REGISTERS 1024

static const char *register_file(void)
{
    const char *name = getenv("EHMT_REGISTER_FILE");
    return name ? name : "registers.txt";
}

/* Reads the file into the arrays; returns how many registers it holds. */
static int load(uint32_t *addresses, uint32_t *values)
{
    int count = 0;
    FILE *file = fopen(register_file(), "r");
    if (!file)
        return 0;
    while (count < MAX_REGISTERS && fscanf(file, "%x %x", &addresses[count], &values[count]) == 2)
        count++;
    fclose(file);
    return count;
}

uint32_t MemRead32(uint32_t index)
{
    uint32_t addresses[MAX_REGISTERS], values[MAX_REGISTERS];
    int count = load(addresses, values);
    for (int i = 0; i < count; i++)
        if (addresses[i] == index)
            return values[i];
    return 0;
}

uint32_t MemWrite32(uint32_t index, uint32_t data)
{
    uint32_t addresses[MAX_REGISTERS], values[MAX_REGISTERS];
    int count = load(addresses, values), i = 0;
    while (i < count && addresses[i] != index)
        i++;
    if (i == MAX_REGISTERS)
        return 1;
    addresses[i] = index;
    values[i] = data;
    if (i == count)
        count++;
    FILE *file = fopen(register_file(), "w");
    if (!file)
        return 1;
    for (i = 0; i < count; i++)
        fprintf(file, "%08X %08X\n", addresses[i], values[i]);
    fclose(file);
    return 0;
}
