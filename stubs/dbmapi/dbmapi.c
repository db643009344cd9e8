/* Stand-in for dbmapi.dll, the mail client's Simple MAPI bridge, which can't be had here. MailSend
 * sends nothing: it writes the message it was given into a new folder of the outbox
 * (DBMAPI_OUTBOX, default /tmp/dbwebq-outbox/mail) - message.txt with the name, address, subject,
 * text and attachment list, and a copy of each attachment - and returns the MAPI success code 0.
 * files is a CR-LF separated list; backslashes in it are taken as folder separators. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>

static void slashes(char *path)
{
    for (; *path; path++)
        if (*path == '\\') *path = '/';
}

/* Creates a folder and its missing parents, as mkdir -p does. */
static void make_folders(const char *path)
{
    char folder[4096], *p;
    snprintf(folder, sizeof folder, "%s", path);
    for (p = folder + 1; *p; p++)
        if (*p == '/') { *p = 0; mkdir(folder, 0755); *p = '/'; }
    mkdir(folder, 0755);
}

static int copy_file(const char *from, const char *to)
{
    char buffer[8192];
    size_t n;
    FILE *in = fopen(from, "rb"), *out = in ? fopen(to, "wb") : NULL;
    if (!out) { if (in) fclose(in); return 0; }
    while ((n = fread(buffer, 1, sizeof buffer, in)) > 0) fwrite(buffer, 1, n, out);
    fclose(in);
    fclose(out);
    return 1;
}

int MailSend(const char *name, const char *address, const char *subject, const char *message, const char *files, int numfiles)
{
    const char *outbox = getenv("DBMAPI_OUTBOX") ? getenv("DBMAPI_OUTBOX") : "/tmp/dbwebq-outbox/mail";
    char folder[4096], path[4096], *list = strdup(files ? files : ""), *file, *rest = NULL;
    static int sequence = 0;
    FILE *text;
    int copied = 0;

    make_folders(outbox);
    snprintf(folder, sizeof folder, "%s/%ld-%d", outbox, (long)time(NULL), ++sequence);
    if (mkdir(folder, 0755) != 0) return 2;
    snprintf(path, sizeof path, "%s/message.txt", folder);
    text = fopen(path, "w");
    if (!text) return 2;
    fprintf(text, "Name: %s\nAddress: %s\nSubject: %s\nAttachments: %d\n", name, address, subject, numfiles);
    slashes(list);
    for (file = strtok_r(list, "\r\n", &rest); file; file = strtok_r(NULL, "\r\n", &rest)) {
        const char *base = strrchr(file, '/') ? strrchr(file, '/') + 1 : file;
        snprintf(path, sizeof path, "%s/%s", folder, base);
        fprintf(text, "Attachment: %s\n", base);
        copied += copy_file(file, path);
    }
    fprintf(text, "\n%s\n", message);
    fclose(text);
    free(list);
    return copied == numfiles ? 0 : 2;
}
