/* Stand-in for the OS's Configuration Manager (CfgMgr32.dll) notifications, for this project's
   runs and tests: it keeps the registrations, and PlayDeviceEvent plays events to them. */
#include <stddef.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef struct { uint32_t Data1; uint16_t Data2, Data3; uint8_t Data4[8]; } GUID;

/* FilterType: 0 device interface, 1 device handle, 2 device instance. */
typedef struct
{
    uint32_t cbSize, Flags, FilterType, Reserved;
    union { GUID ClassGuid; void *hTarget; uint16_t InstanceId[200]; } u;
} CM_NOTIFY_FILTER;
_Static_assert(sizeof(CM_NOTIFY_FILTER) == 416, "CM_NOTIFY_FILTER layout");

typedef struct
{
    uint32_t FilterType, Reserved;
    union
    {
        struct { GUID ClassGuid; uint16_t SymbolicLink[1]; } DeviceInterface;
        struct { GUID EventGuid; int32_t NameOffset; uint32_t DataSize; uint8_t Data[1]; } DeviceHandle;
        uint16_t InstanceId[1];
    } u;
} CM_NOTIFY_EVENT_DATA;

typedef uint32_t (*PCM_NOTIFY_CALLBACK)(void *hNotify, void *Context, uint32_t Action,
                                        CM_NOTIFY_EVENT_DATA *EventData, uint32_t EventDataSize);

/* A registration; its address is the HCMNOTIFICATION. */
typedef struct Registration
{
    CM_NOTIFY_FILTER filter;
    void *context;
    PCM_NOTIFY_CALLBACK callback;
    struct Registration *next;
} Registration;

static Registration *registrations;

uint32_t CM_Register_Notification(const CM_NOTIFY_FILTER *pFilter, void *pContext,
                                  PCM_NOTIFY_CALLBACK pCallback, Registration **pNotifyContext)
{
    Registration *r = malloc(sizeof *r);
    if (!r)
        return 2; /* CR_OUT_OF_MEMORY */
    *r = (Registration){ *pFilter, pContext, pCallback, registrations };
    *pNotifyContext = registrations = r;
    return 0; /* CR_SUCCESS */
}

uint32_t CM_Unregister_Notification(Registration *NotifyContext)
{
    for (Registration **p = &registrations; *p; p = &(*p)->next)
        if (*p == NotifyContext)
        {
            *p = NotifyContext->next;
            free(NotifyContext);
            return 0;
        }
    return 3; /* CR_INVALID_POINTER */
}

/* Calls back each registration whose filter has filterType and starts its union with the target's
   bytes (class GUID, HANDLE, or UTF-16 instance ID with its NUL). data is an interface's UTF-16
   symbolic link or a handle event's data. Returns how many callbacks it called. */
int PlayDeviceEvent(uint32_t filterType, const void *target, uint32_t targetSize, uint32_t action,
                    const GUID *eventGuid, int32_t nameOffset, const void *data, uint32_t dataSize)
{
    CM_NOTIFY_EVENT_DATA *e = calloc(1, sizeof *e + targetSize + dataSize + 2);
    uint32_t size = offsetof(CM_NOTIFY_EVENT_DATA, u) + targetSize;
    int called = 0;
    e->FilterType = filterType;
    if (filterType == 0)
    {
        memcpy(&e->u.DeviceInterface.ClassGuid, target, sizeof(GUID));
        memcpy(e->u.DeviceInterface.SymbolicLink, data, dataSize);
        size = offsetof(CM_NOTIFY_EVENT_DATA, u.DeviceInterface.SymbolicLink) + dataSize + 2;
    }
    else if (filterType == 1)
    {
        e->u.DeviceHandle.EventGuid = *eventGuid;
        e->u.DeviceHandle.NameOffset = nameOffset;
        e->u.DeviceHandle.DataSize = dataSize;
        memcpy(e->u.DeviceHandle.Data, data, dataSize);
        size = offsetof(CM_NOTIFY_EVENT_DATA, u.DeviceHandle.Data) + dataSize;
    }
    else
        memcpy(e->u.InstanceId, target, targetSize);
    for (Registration *r = registrations, *next; r; r = next)
    {
        next = r->next;
        if (r->filter.FilterType == filterType && !memcmp(&r->filter.u, target, targetSize))
            called++, r->callback(r, r->context, action, e, size);
    }
    free(e);
    return called;
}
