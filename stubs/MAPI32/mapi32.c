/*
 * Stand-in for the system mail client's Simple MAPI (MAPI32.DLL), which these machines lack.
 * MAPISendMail does not open a compose window: it appends one line per request to the outbox
 * file named by MAPI32_OUTBOX (or ~/mapi32-outbox.txt), with the flags and each attachment's
 * path and name, and returns 0 (SUCCESS_SUCCESS).
 */
#include <stdio.h>
#include <stdlib.h>

typedef struct {
    unsigned int reserved;
    unsigned int flags;
    unsigned int position;
    char *path;
    char *name;
    void *type;
} MapiFileDesc;

typedef struct {
    unsigned int reserved;
    char *subject;
    char *noteText;
    char *messageType;
    char *dateReceived;
    char *conversationID;
    unsigned int flags;
    void *originator;
    unsigned int recipCount;
    void *recips;
    unsigned int fileCount;
    MapiFileDesc *files;
} MapiMessage;

unsigned int MAPISendMail(void *session, void *uiParam, MapiMessage *message, unsigned int flags, unsigned int reserved)
{
    char fallback[4096];
    const char *outbox = getenv("MAPI32_OUTBOX");
    if (outbox == NULL || *outbox == '\0') {
        const char *home = getenv("HOME");
        snprintf(fallback, sizeof fallback, "%s/mapi32-outbox.txt", home ? home : ".");
        outbox = fallback;
    }
    FILE *f = fopen(outbox, "a");
    if (f == NULL)
        return 2; /* MAPI_E_FAILURE */
    fprintf(f, "flags=%u", flags);
    for (unsigned int i = 0; message != NULL && i < message->fileCount; i++)
        fprintf(f, "\tpath=%s\tname=%s", message->files[i].path ? message->files[i].path : "",
                message->files[i].name ? message->files[i].name : "");
    fputc('\n', f);
    fclose(f);
    return 0;
}
