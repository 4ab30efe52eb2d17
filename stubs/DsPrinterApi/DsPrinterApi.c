/*
 * Stand-in for the printer library DsPrinterApi: the printer is a device and is not rebuilt
 * here. It exports the calls that DsMonitor.Common.DsPrinterApi declares and answers each one
 * from the printer's line in the plain text file named by the environment variable
 * DSMONITOR_STUB_DATA, read afresh on every call:
 *   Printer;Port=USB001;Status=0;MediaSize=6x8;MediaCount=120;RfidMediaClass=A;LifeCount=5000;
 *   SerialNo=S0001;MatteCount=20;FirmwareVersion=1.10;ColorDataDpi=300;
 *   ColorData300Version=C300A;ColorData300Checksum=1A2B;ColorData600Version=...;FailUpdate=1
 * (one line). A port with no line is not reachable; a key that the line lacks is a value the
 * printer does not give (colour data: not known until it has printed in that mode). Firmware
 * and colour data that a printer receives are written beside the data file as <port>.firmware
 * and <port>.colordata<dpi>, the colour data's version and checksum as
 * <port>.colordata<dpi>.txt; FailUpdate=1 makes the printer refuse them.
 * Built with gcc into libDsPrinterApi.so.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define RESULT_OK 0
#define RESULT_NOT_AVAILABLE 1
#define RESULT_NO_PRINTER (-1)
#define RESULT_REJECTED (-2)

#define LINE_SIZE 4096
#define VALUE_SIZE 256

static const char *const text_keys[] = { "MediaSize", "RfidMediaClass", "SerialNo", "FirmwareVersion" };
static const char *const count_keys[] = { "MediaCount", "LifeCount", "MatteCount", "ColorDataDpi" };

/* Copies the port's printer line into line as ";Printer;...;"; returns 0 when there is none. */
static int find_printer(const char *port, char *line)
{
    const char *path = getenv("DSMONITOR_STUB_DATA");
    char wanted[VALUE_SIZE];
    FILE *file;
    int found = 0;

    if (path == NULL || (file = fopen(path, "r")) == NULL)
        return 0;
    snprintf(wanted, sizeof wanted, ";Port=%s;", port);
    line[0] = ';';
    while (!found && fgets(line + 1, LINE_SIZE - 2, file) != NULL) {
        line[strcspn(line, "\r\n")] = '\0';
        strcat(line, ";");
        found = strncmp(line, ";Printer;", 9) == 0 && strstr(line, wanted) != NULL;
    }
    fclose(file);
    return found;
}

/* Copies the value of the key on the line into value; returns 0 when the line lacks the key. */
static int get_value(const char *line, const char *key, char *value, size_t size)
{
    char wanted[VALUE_SIZE];
    const char *start;
    size_t length;

    snprintf(wanted, sizeof wanted, ";%s=", key);
    start = strstr(line, wanted);
    if (start == NULL || size == 0)
        return 0;
    start += strlen(wanted);
    length = strcspn(start, ";");
    if (length >= size)
        length = size - 1;
    memcpy(value, start, length);
    value[length] = '\0';
    return 1;
}

/* Writes bytes to <port><suffix> beside the data file. */
static int write_beside_data(const char *port, const char *suffix, const void *data, size_t length)
{
    const char *path = getenv("DSMONITOR_STUB_DATA");
    const char *slash = strrchr(path, '/');
    char target[LINE_SIZE];
    FILE *file;
    size_t written;

    snprintf(target, sizeof target, "%.*s%s%s", slash ? (int)(slash - path + 1) : 0, path, port, suffix);
    if ((file = fopen(target, "wb")) == NULL)
        return RESULT_REJECTED;
    written = fwrite(data, 1, length, file);
    fclose(file);
    return written == length ? RESULT_OK : RESULT_REJECTED;
}

/* Finds the printer and tells whether it takes an update. */
static int accept_update(const char *port)
{
    char line[LINE_SIZE], value[VALUE_SIZE];

    if (!find_printer(port, line))
        return RESULT_NO_PRINTER;
    if (get_value(line, "FailUpdate", value, sizeof value) && strcmp(value, "1") == 0)
        return RESULT_REJECTED;
    return RESULT_OK;
}

int DspGetStatus(const char *port, int *status)
{
    char line[LINE_SIZE], value[VALUE_SIZE];

    if (!find_printer(port, line))
        return RESULT_NO_PRINTER;
    if (!get_value(line, "Status", value, sizeof value))
        return RESULT_NOT_AVAILABLE;
    *status = atoi(value);
    return RESULT_OK;
}

int DspGetText(const char *port, int item, char *buffer, int size)
{
    char line[LINE_SIZE];

    if (!find_printer(port, line))
        return RESULT_NO_PRINTER;
    if (item < 0 || item >= (int)(sizeof text_keys / sizeof text_keys[0])
        || !get_value(line, text_keys[item], buffer, (size_t)size))
        return RESULT_NOT_AVAILABLE;
    return RESULT_OK;
}

int DspGetCount(const char *port, int item, int *count)
{
    char line[LINE_SIZE], value[VALUE_SIZE];

    if (!find_printer(port, line))
        return RESULT_NO_PRINTER;
    if (item < 0 || item >= (int)(sizeof count_keys / sizeof count_keys[0])
        || !get_value(line, count_keys[item], value, sizeof value))
        return RESULT_NOT_AVAILABLE;
    *count = atoi(value);
    return RESULT_OK;
}

int DspGetColorData(const char *port, int dpi, char *version, char *checksum, int size)
{
    char line[LINE_SIZE], key[VALUE_SIZE];

    if (!find_printer(port, line))
        return RESULT_NO_PRINTER;
    snprintf(key, sizeof key, "ColorData%dVersion", dpi);
    if (!get_value(line, key, version, (size_t)size))
        return RESULT_NOT_AVAILABLE;
    snprintf(key, sizeof key, "ColorData%dChecksum", dpi);
    if (!get_value(line, key, checksum, (size_t)size))
        return RESULT_NOT_AVAILABLE;
    return RESULT_OK;
}

int DspSendFirmware(const char *port, const unsigned char *data, int length)
{
    int result = accept_update(port);

    return result != RESULT_OK ? result : write_beside_data(port, ".firmware", data, (size_t)length);
}

int DspSendColorData(const char *port, int dpi, const char *version, const char *checksum,
                     const unsigned char *data, int length)
{
    char suffix[VALUE_SIZE], text[LINE_SIZE];
    int result = accept_update(port);

    if (result != RESULT_OK)
        return result;
    snprintf(suffix, sizeof suffix, ".colordata%d.txt", dpi);
    snprintf(text, sizeof text, "Version=%s;Checksum=%s\n", version, checksum);
    result = write_beside_data(port, suffix, text, strlen(text));
    suffix[strlen(suffix) - 4] = '\0';
    return result != RESULT_OK ? result : write_beside_data(port, suffix, data, (size_t)length);
}
