/* Stand-in for the Windows DLLs that the updater imports (kernel32, setupapi, hid, user32) and for
   the USB HID device behind them. The build makes it libkernel32.so and copies it as libsetupapi.so,
   libhid.so and libuser32.so; the copies share no memory, so the device's state lives in the key=value
   file named by USB_STANDIN_DEVICE (no variable, no file or present=0: no device is plugged in), and
   every command that changes the device writes the file back. Reports follow ../shared/design.md. */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <unistd.h>

#define MAX_LINES 1024
static char keys[MAX_LINES][32], values[MAX_LINES][256];
static int lineCount;
static pthread_mutex_t fileLock = PTHREAD_MUTEX_INITIALIZER;
static __thread uint32_t lastError;
static __thread uint8_t reply[65];
static __thread int replyReady;
static struct { int active, type, version; uint32_t length, received, sum; char sig[6]; } program;

static const char *text(const char *key) {
    for (int i = 0; i < lineCount; i++)
        if (strcmp(keys[i], key) == 0) return values[i];
    return NULL;
}

static unsigned long number(const char *key) {
    const char *value = text(key);
    return value ? strtoul(value, NULL, 0) : 0;
}

static void set(const char *key, const char *format, unsigned long a, const char *b) {
    int i = 0;
    while (i < lineCount && strcmp(keys[i], key) != 0) i++;
    if (i == MAX_LINES) return;
    if (i == lineCount) snprintf(keys[lineCount++], sizeof keys[0], "%s", key);
    if (b) snprintf(values[i], sizeof values[0], format, b);
    else snprintf(values[i], sizeof values[0], format, a);
}

/* Reads the device file; returns 1 when a device is plugged in. */
static int load(void) {
    const char *path = getenv("USB_STANDIN_DEVICE");
    char line[512];
    FILE *file = path ? fopen(path, "r") : NULL;
    lineCount = 0;
    if (!file) return 0;
    while (lineCount < MAX_LINES && fgets(line, sizeof line, file)) {
        char *equals = strchr(line, '=');
        if (!equals || line[0] == '#') continue;
        *equals = 0;
        equals[1 + strcspn(equals + 1, "\r\n")] = 0;
        snprintf(keys[lineCount], sizeof keys[0], "%s", line);
        snprintf(values[lineCount++], sizeof values[0], "%s", equals + 1);
    }
    fclose(file);
    return text("present") == NULL || number("present") != 0;
}

static void save(void) {
    FILE *file = fopen(getenv("USB_STANDIN_DEVICE"), "w");
    if (!file) return;
    for (int i = 0; i < lineCount; i++) fprintf(file, "%s=%s\n", keys[i], values[i]);
    fclose(file);
}

static void devicePath(char *path, size_t size) {
    snprintf(path, size, "\\\\?\\hid#vid_%s&pid_%s#standin#{4d1e55b2-f16f-11cf-88cb-001111000030}",
             text("vid") ? text("vid") : "", text("pid") ? text("pid") : "");
}

static uint32_t read32(const uint8_t *at) { return at[0] | at[1] << 8 | at[2] << 16 | (uint32_t)at[3] << 24; }

static void put(int at, uint32_t value, int size) {
    for (int i = 0; i < size; i++) reply[at + i] = (uint8_t)(value >> (8 * i));
}

static void putText(int at, int size, const char *key) {
    if (text(key)) strncpy((char *)reply + at, text(key), size);
}

static void command(const uint8_t *request) {
    static const char *versionKeys[] = { NULL, "firmware", "fpga", "ext", "web" };
    char key[16], *next;
    unsigned which = request[3], value = request[4] | request[5] << 8;
    memset(reply, 0, sizeof reply);
    reply[1] = request[1];
    reply[2] = request[2];
    switch (request[1] | request[2] << 8) {
    case 0xCA01:
        reply[4] = number("boot"); reply[5] = number("product"); reply[6] = number("pass");
        put(7, number("firmware"), 2); put(9, number("fpga"), 2); put(11, number("web"), 2);
        put(13, number("ext"), 2); put(15, number("vcxo"), 2); reply[17] = number("rf");
        put(18, number("oem"), 4);
        putText(22, 5, "progsig"); putText(27, 5, "fpgasig"); putText(32, 5, "extsig");
        putText(37, 5, "websig"); putText(42, 13, "serial"); putText(55, 10, "extname");
        break;
    case 0xCA02:
        program.active = 1; program.type = request[3]; program.version = request[4] | request[5] << 8;
        program.length = read32(request + 6); program.received = program.sum = 0;
        memcpy(program.sig, request + 10, 5);
        break;
    case 0xCA03:
        if (!program.active || request[7] < 1 || request[7] > 56) { reply[3] = 1; break; }
        if (number("losedata")) break; /* a device file may make the device lose the data it acknowledges */
        for (int i = 0; i < request[7]; i++) program.sum += request[8 + i];
        program.received += request[7];
        break;
    case 0xCA04:
        if (!program.active || program.type < 1 || program.type > 4 || program.received != program.length
            || program.sum != read32(request + 3)) reply[3] = 1;
        else {
            set(versionKeys[program.type], "%lu", program.version, NULL);
            if (program.type == 1) set("progsig", "%s", 0, program.sig);
        }
        program.active = 0;
        break;
    case 0xCA05: set("resets", "%lu", number("resets") + 1, NULL); break;
    case 0xCA06: set("oem", "0x%08lX", read32(request + 3), NULL); break;
    case 0xCA07:
        snprintf(key, 14, "%s", (const char *)request + 4);
        set("region", "%lu", request[3], NULL);
        set("serial", "%s", 0, key);
        break;
    case 0xCA08: set("present", "%lu", 0, NULL); break;
    case 0xCA09: reply[4] = number("selftest"); break;
    case 0xCA0A:
        reply[4] = number("crashes");
        if (request[3] == 0) { put(5, number("errors"), 4); break; }
        snprintf(key, sizeof key, "crash%u", request[4]);
        next = (char *)text(key);
        for (int i = 0; next && i < 15; i++) put(5 + 4 * i, strtoul(next, &next, 0), 4);
        break;
    case 0xCA10: set("live", "0x%lX", which << 16 | value, NULL); break;
    case 0xCA1B:
        if (which == 0x81) set("vcxo", "%lu", value, NULL);
        else if (which == 0x82) set("rf", "%lu", value, NULL);
        else reply[3] = 1;
        break;
    default: reply[3] = 1;
    }
}

/* kernel32 */
uint32_t GetLastError(void) { return lastError; }
void Sleep(uint32_t milliseconds) { usleep(milliseconds * 1000u); }
int CloseHandle(void *handle) { (void)handle; return 1; }

void *CreateFileW(const uint16_t *name, uint32_t access, uint32_t share, void *security, uint32_t creation,
                  uint32_t flags, void *templateFile) {
    char wanted[256], path[256];
    int i = 0, found;
    (void)access; (void)share; (void)security; (void)creation; (void)flags; (void)templateFile;
    for (; name && name[i] && i < 255; i++) wanted[i] = (char)name[i];
    wanted[i] = 0;
    pthread_mutex_lock(&fileLock);
    found = load();
    devicePath(path, sizeof path);
    pthread_mutex_unlock(&fileLock);
    if (!found || strcasecmp(wanted, path) != 0) { lastError = 2; return (void *)-1; }
    lastError = 0;
    return (void *)0x1000;
}

int WriteFile(void *handle, const uint8_t *buffer, uint32_t size, uint32_t *written, void *overlapped) {
    (void)overlapped;
    pthread_mutex_lock(&fileLock);
    int found = handle != (void *)-1 && size >= 65 && load();
    if (found) { command(buffer); save(); }
    pthread_mutex_unlock(&fileLock);
    if (!found) { lastError = 1167; return 0; }
    replyReady = 1;
    if (written) *written = 65;
    lastError = 0;
    return 1;
}

int ReadFile(void *handle, uint8_t *buffer, uint32_t size, uint32_t *read, void *overlapped) {
    (void)overlapped;
    if (handle == (void *)-1 || !replyReady || size < 65) { lastError = 1167; return 0; }
    memcpy(buffer, reply, 65);
    replyReady = 0;
    if (read) *read = 65;
    lastError = 0;
    return 1;
}

/* hid, setupapi, user32 */
void HidD_GetHidGuid(uint8_t *guid) {
    static const uint8_t hid[16] = { 0xB2, 0x55, 0x1E, 0x4D, 0x6F, 0xF1, 0xCF, 0x11,
                                     0x88, 0xCB, 0x00, 0x11, 0x11, 0x00, 0x00, 0x30 };
    memcpy(guid, hid, 16);
}

void *SetupDiGetClassDevsW(void *guid, void *enumerator, void *window, uint32_t flags) {
    (void)guid; (void)enumerator; (void)window; (void)flags;
    return (void *)1;
}

int SetupDiDestroyDeviceInfoList(void *set) { (void)set; return 1; }

int SetupDiEnumDeviceInterfaces(void *set, void *info, const uint8_t *guid, uint32_t index, uint8_t *data) {
    (void)set; (void)info;
    pthread_mutex_lock(&fileLock);
    int found = index == 0 && load();
    pthread_mutex_unlock(&fileLock);
    if (!found) { lastError = 259; return 0; }
    memcpy(data + 4, guid, 16);
    data[20] = 1;
    return 1;
}

int SetupDiGetDeviceInterfaceDetailW(void *set, void *data, uint8_t *detail, uint32_t size, uint32_t *required,
                                     void *info) {
    char path[256];
    (void)set; (void)data; (void)info;
    pthread_mutex_lock(&fileLock);
    load();
    devicePath(path, sizeof path);
    pthread_mutex_unlock(&fileLock);
    uint32_t length = (uint32_t)strlen(path), needed = 4 + 2 * (length + 1);
    if (required) *required = needed;
    if (!detail || size < needed) { lastError = 122; return 0; }
    for (uint32_t i = 0; i <= length; i++) { detail[4 + 2 * i] = (uint8_t)path[i]; detail[5 + 2 * i] = 0; }
    return 1;
}

void *RegisterDeviceNotificationW(void *window, void *filter, uint32_t flags) {
    (void)window; (void)filter; (void)flags;
    return (void *)1;
}
