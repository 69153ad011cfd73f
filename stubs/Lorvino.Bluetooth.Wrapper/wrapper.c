/*
 * Stand-in for Lorvino.Bluetooth.Wrapper.dll, the clicker protocol's native library, which is not
 * available here. It keeps the library's exported C interface (as BluetoothClicker.cs calls it);
 * the wire format is this stand-in's own:
 * - the clicker service has two characteristics: "from phone" (notify, read) and "to phone"
 *   (write with response);
 * - a command travels as the 48-byte image of NavigationCommandStruct, cut into chunks of at most
 *   20 bytes; the phone's chunks are put together again and handed to the navigation listener;
 * - a frame whose tag byte is 0 is the phone hanging up;
 * - the phone advertises itself as "LV-<userId>-<oid>-<revision>".
 * Build: gcc -shared -fPIC -o libLorvino.Bluetooth.Wrapper.so wrapper.c -lpthread
 */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define COMMAND_SIZE 48
#define CHUNK_SIZE 20
#define HANG_UP_TAG 0
#define LAST_COMMAND_TAG 5

typedef struct { uint8_t bytes[COMMAND_SIZE]; } __attribute__((aligned(8))) command_t;

typedef void (*read_callback)(const uint8_t *id, int32_t id_size);
typedef void (*write_callback)(const uint8_t *id, int32_t id_size, const uint8_t *chunk, int32_t chunk_size);
typedef void (*void_callback)(void);
typedef void (*navigation_callback)(command_t command);

/* Laid out as CharacteristicDescriptor is marshalled: 24 bytes. */
typedef struct
{
    uint8_t id[16];
    uint8_t can_read;
    uint8_t can_notify;
    uint8_t can_write;
    uint8_t padding;
    int32_t write_type; /* 0: with response, 1: without response */
} characteristic_t;

/* UUIDs, bytes in their textual order. */
static const uint8_t SERVICE_UUID[16] =
    { 0x6c, 0x9e, 0x0d, 0x2a, 0x5b, 0x71, 0x4f, 0x0e, 0x9a, 0x43, 0x2f, 0x1d, 0x8c, 0x7b, 0x5e, 0x10 };
static const uint8_t FROM_PHONE_UUID[16] =
    { 0x6c, 0x9e, 0x0d, 0x2a, 0x5b, 0x71, 0x4f, 0x0e, 0x9a, 0x43, 0x2f, 0x1d, 0x8c, 0x7b, 0x5e, 0x11 };
static const uint8_t TO_PHONE_UUID[16] =
    { 0x6c, 0x9e, 0x0d, 0x2a, 0x5b, 0x71, 0x4f, 0x0e, 0x9a, 0x43, 0x2f, 0x1d, 0x8c, 0x7b, 0x5e, 0x12 };

typedef struct
{
    pthread_mutex_t lock;
    int alive;
    int connected;
    int32_t user_id;
    char *oid;
    uint32_t revision;
    write_callback write;
    void_callback connected_callback;
    void_callback failed_callback;
    void_callback disconnected_callback;
    navigation_callback navigation;
    uint8_t incoming[COMMAND_SIZE];
    int incoming_length;
} clicker_t;

static void *run_callback(void *callback)
{
    ((void_callback)callback)();
    return NULL;
}

/* The failed and disconnected callbacks end in the session disposing the clicker, which waits for
 * the thread that makes the iop_ calls: they must never run on that thread, so they get their own. */
static void fire_on_own_thread(void_callback callback)
{
    pthread_t thread;
    if (callback != NULL && pthread_create(&thread, NULL, run_callback, (void *)callback) == 0)
    {
        pthread_detach(thread);
    }
}

void *iop_InitializeClicker(int32_t user_id, const char *oid, uint32_t revision,
                            read_callback read, write_callback write, void_callback connected,
                            void_callback failed, void_callback disconnected)
{
    clicker_t *clicker = calloc(1, sizeof(clicker_t));
    (void)read; /* the protocol never asks the phone for a value; it only listens */
    pthread_mutex_init(&clicker->lock, NULL);
    clicker->alive = 1;
    clicker->user_id = user_id;
    clicker->oid = strdup(oid != NULL ? oid : "");
    clicker->revision = revision;
    clicker->write = write;
    clicker->connected_callback = connected;
    clicker->failed_callback = failed;
    clicker->disconnected_callback = disconnected;
    return clicker;
}

void iop_SetNavigationCommandListener(clicker_t *clicker, navigation_callback callback)
{
    pthread_mutex_lock(&clicker->lock);
    clicker->navigation = callback;
    pthread_mutex_unlock(&clicker->lock);
}

/* The caller's marshaller frees the result, so it is always a fresh copy. */
char *iop_GetAdvertisingID(clicker_t *clicker)
{
    char name[128];
    snprintf(name, sizeof(name), "LV-%d-%s-%u", clicker->user_id, clicker->oid, clicker->revision);
    return strdup(name);
}

uint8_t *iop_GetServiceUUID(clicker_t *clicker)
{
    uint8_t *uuid = malloc(sizeof(SERVICE_UUID));
    (void)clicker;
    memcpy(uuid, SERVICE_UUID, sizeof(SERVICE_UUID));
    return uuid;
}

characteristic_t *iop_GetCharacteristics(clicker_t *clicker, int32_t *length)
{
    characteristic_t *characteristics = calloc(2, sizeof(characteristic_t));
    (void)clicker;
    memcpy(characteristics[0].id, FROM_PHONE_UUID, 16);
    characteristics[0].can_read = 1;
    characteristics[0].can_notify = 1;
    memcpy(characteristics[1].id, TO_PHONE_UUID, 16);
    characteristics[1].can_write = 1;
    *length = 2;
    return characteristics;
}

void iop_HandleBluetoothConnectionFinished(clicker_t *clicker)
{
    void_callback connected = NULL;
    pthread_mutex_lock(&clicker->lock);
    if (clicker->alive)
    {
        clicker->connected = 1;
        clicker->incoming_length = 0;
        connected = clicker->connected_callback;
    }
    pthread_mutex_unlock(&clicker->lock);
    if (connected != NULL)
    {
        connected();
    }
}

void iop_HandleBluetoothUpdate(clicker_t *clicker, const uint8_t *characteristic, const uint8_t *chunk, int32_t length)
{
    if (memcmp(characteristic, FROM_PHONE_UUID, 16) != 0)
    {
        return;
    }

    for (int32_t i = 0; i < length; i++)
    {
        command_t command;
        navigation_callback navigation = NULL;
        void_callback hang_up = NULL;

        pthread_mutex_lock(&clicker->lock);
        if (!clicker->alive)
        {
            pthread_mutex_unlock(&clicker->lock);
            return;
        }
        clicker->incoming[clicker->incoming_length++] = chunk[i];
        if (clicker->incoming_length == COMMAND_SIZE)
        {
            memcpy(command.bytes, clicker->incoming, COMMAND_SIZE);
            clicker->incoming_length = 0;
            if (command.bytes[0] == HANG_UP_TAG)
            {
                clicker->connected = 0;
                hang_up = clicker->disconnected_callback;
            }
            else if (command.bytes[0] <= LAST_COMMAND_TAG)
            {
                navigation = clicker->navigation;
            }
        }
        pthread_mutex_unlock(&clicker->lock);

        fire_on_own_thread(hang_up);
        if (navigation != NULL)
        {
            navigation(command);
        }
    }
}

void iop_ChangeNavigationCommand(clicker_t *clicker, const uint8_t *command)
{
    uint8_t copy[COMMAND_SIZE];
    write_callback write = NULL;
    memcpy(copy, command, COMMAND_SIZE);

    pthread_mutex_lock(&clicker->lock);
    if (clicker->alive && clicker->connected)
    {
        write = clicker->write;
    }
    pthread_mutex_unlock(&clicker->lock);

    for (int offset = 0; write != NULL && offset < COMMAND_SIZE; offset += CHUNK_SIZE)
    {
        int size = COMMAND_SIZE - offset < CHUNK_SIZE ? COMMAND_SIZE - offset : CHUNK_SIZE;
        write(TO_PHONE_UUID, 16, copy + offset, size);
    }
}

/* Writes are acknowledged with response; the protocol sends each command once and keeps no queue. */
void iop_HandleBluetoothWriteSucceeded(clicker_t *clicker, const uint8_t *characteristic)
{
    (void)clicker;
    (void)characteristic;
}

/* A phone that refuses the command characteristic cannot be driven: the connection has failed. */
void iop_HandleBluetoothWriteFailed(clicker_t *clicker, const uint8_t *characteristic)
{
    void_callback failed = NULL;
    (void)characteristic;
    pthread_mutex_lock(&clicker->lock);
    if (clicker->alive)
    {
        clicker->connected = 0;
        failed = clicker->failed_callback;
    }
    pthread_mutex_unlock(&clicker->lock);
    fire_on_own_thread(failed);
}

void iop_CloseConnection(clicker_t *clicker)
{
    pthread_mutex_lock(&clicker->lock);
    clicker->connected = 0;
    pthread_mutex_unlock(&clicker->lock);
}

/* The handle is marked dead rather than freed, so a call that still reaches it is ignored. */
void iop_DeinitializeClicker(clicker_t *clicker)
{
    pthread_mutex_lock(&clicker->lock);
    clicker->alive = 0;
    clicker->connected = 0;
    clicker->write = NULL;
    clicker->connected_callback = NULL;
    clicker->failed_callback = NULL;
    clicker->disconnected_callback = NULL;
    clicker->navigation = NULL;
    pthread_mutex_unlock(&clicker->lock);
}
