/*
 * Stand-in for Simple MAPI (mapi32.dll, the mail client's MAPISendMail), which does not exist here.
 * Instead of opening a compose window, MAPISendMail writes the message it is handed (subject, body,
 * each recipient, each attachment path) to the file named by the environment variable MAPI_OUTBOX
 * (appending; stdout without it) and returns SUCCESS_SUCCESS.
 * The structures mirror Evdetec.Utils.MAPI (MapiNative.cs): ULONG/FLAGS are 32-bit, handles pointer-sized.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>

typedef uint32_t ULONG;

typedef struct {
    ULONG ulReserved;
    ULONG ulRecipClass;
    char *lpszName;
    char *lpszAddress;
    ULONG ulEIDSize;
    void *lpEntryID;
} MapiRecipDesc;

typedef struct {
    ULONG ulReserved;
    ULONG flFlags;
    ULONG nPosition;
    char *lpszPathName;
    char *lpszFileName;
    void *lpFileType;
} MapiFileDesc;

typedef struct {
    ULONG ulReserved;
    char *lpszSubject;
    char *lpszNoteText;
    char *lpszMessageType;
    char *lpszDateReceived;
    char *lpszConversationID;
    ULONG flFlags;
    MapiRecipDesc *lpOriginator;
    ULONG nRecipCount;
    MapiRecipDesc *lpRecips;
    ULONG nFileCount;
    MapiFileDesc *lpFiles;
} MapiMessage;

#define SUCCESS_SUCCESS 0
#define MAPI_E_FAILURE 2
#define MAPI_BCC 3 /* recipient classes: 0 originator, 1 To, 2 Cc, 3 Bcc */

static const char *text(const char *s)
{
    return s ? s : "";
}

ULONG MAPISendMail(uintptr_t lhSession, uintptr_t ulUIParam, MapiMessage *lpMessage, ULONG flFlags, ULONG ulReserved)
{
    static const char *classes[] = { "From", "To", "Cc", "Bcc" };
    const char *path = getenv("MAPI_OUTBOX");
    FILE *out = path && *path ? fopen(path, "a") : stdout;
    ULONG i;

    (void)lhSession;
    (void)ulUIParam;
    (void)ulReserved;
    if (!out || !lpMessage)
        return MAPI_E_FAILURE;
    fprintf(out, "Subject: %s\n", text(lpMessage->lpszSubject));
    for (i = 0; i < lpMessage->nRecipCount; i++) {
        const MapiRecipDesc *r = &lpMessage->lpRecips[i];
        fprintf(out, "%s: %s <%s>\n", r->ulRecipClass <= MAPI_BCC ? classes[r->ulRecipClass] : "?",
                text(r->lpszName), text(r->lpszAddress));
    }
    for (i = 0; i < lpMessage->nFileCount; i++)
        fprintf(out, "Attachment: %s (%s)\n", text(lpMessage->lpFiles[i].lpszPathName),
                text(lpMessage->lpFiles[i].lpszFileName));
    fprintf(out, "Flags: 0x%x\n\n%s\n.\n", flFlags, text(lpMessage->lpszNoteText));
    if (out != stdout)
        fclose(out);
    else
        fflush(out);
    return SUCCESS_SUCCESS;
}
