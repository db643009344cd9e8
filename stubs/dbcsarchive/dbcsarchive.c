/* Stand-in for dbcsarchive.dll, the DbArchive native client, and its server, which can't be had
 * here. It works on a store folder named by DBCSARCHIVE_STORE:
 *   users.txt          user:password lines
 *   version.txt        the server version number
 *   blobtypes.txt      .EXT:type lines, the registered BLOB types; types of 1000 and over
 *                      (MIME types) add :MIME name
 *   types/<NAME>.def   a document type: DISPLAY:name, FLAGS:n, then per field
 *                      FIELD:name|display name|comment|type|maximum length|flags and per link
 *                      LINK:description|destination type|source field|destination field
 *   blobs/<n>.tag      a deposited document's tags (line 1 its document type, then Name:value),
 *   blobs/<n>.type     its BLOB type, and blobs/<n>.dat, or for a document list the folder
 *                      blobs/<n>/ holding list.dl and its page files
 *   log.txt            messages logged to the server
 * Handles are plain ints: connections and sessions live in this process, so a SID from one
 * connection stays valid on another. Backslashes in paths are taken as folder separators. */
#include <dirent.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>
#include <jpeglib.h>
#include "../tifmulti/tiffpage.h"

#define MAXCONN 64
#define MAXTYPES 64
#define MAXFIELDS 64
#define MAXLINKS 16
#define TYPEBASE 1000

typedef struct { char name[128], display[128], comment[256]; int type, maxlen, flags; } field_t;
typedef struct { char description[256], dest[256]; int src, destfield; } link_t;
typedef struct {
    char name[128], display[128];
    int flags, nfields, nlinks;
    field_t fields[MAXFIELDS];
    link_t links[MAXLINKS];
} doctype_t;

static int connections[MAXCONN];          /* SID per connection, -1 when free */
static int sessions[MAXCONN], nsessions;  /* SIDs logged on */
static int nextsid = 100;
static doctype_t types[MAXTYPES];
static int ntypes = -1;

/* ---------------------------------------------------------------- store helpers */

static const char *store(void) { return getenv("DBCSARCHIVE_STORE"); }

static void storepath(char *out, size_t size, const char *fmt, ...)
{
    va_list args;
    int n = snprintf(out, size, "%s/", store() ? store() : ".");
    va_start(args, fmt);
    vsnprintf(out + n, size - n, fmt, args);
    va_end(args);
}

static void slashes(char *path) { for (; *path; path++) if (*path == '\\') *path = '/'; }

static void copystr(char *buf, int buflen, const char *value)
{
    if (buflen <= 0) return;
    strncpy(buf, value, buflen - 1);
    buf[buflen - 1] = 0;
}

static void chomp(char *line) { line[strcspn(line, "\r\n")] = 0; }

/* Splits "a|b|c" in place into at most n fields. */
static int split(char *line, char sep, char **parts, int n)
{
    int count = 0;
    parts[count++] = line;
    for (; *line && count < n; line++)
        if (*line == sep) { *line = 0; parts[count++] = line + 1; }
    return count;
}

static int cmpname(const void *a, const void *b) { return strcmp(*(char *const *)a, *(char *const *)b); }

/* Reads every types/<NAME>.def, in name order. */
static void loadtypes(void)
{
    char path[4096], line[1024], *names[MAXTYPES], *parts[6];
    struct dirent *entry;
    DIR *dir;
    int n = 0, i;

    storepath(path, sizeof path, "types");
    ntypes = 0;
    if (!(dir = opendir(path))) return;
    while ((entry = readdir(dir)) && n < MAXTYPES)
        if (strlen(entry->d_name) > 4 && !strcmp(entry->d_name + strlen(entry->d_name) - 4, ".def"))
            names[n++] = strdup(entry->d_name);
    closedir(dir);
    qsort(names, n, sizeof *names, cmpname);
    for (i = 0; i < n; i++) {
        doctype_t *t = &types[ntypes++];
        FILE *f;
        memset(t, 0, sizeof *t);
        copystr(t->name, sizeof t->name, names[i]);
        t->name[strlen(t->name) - 4] = 0;
        copystr(t->display, sizeof t->display, t->name);
        storepath(path, sizeof path, "types/%s", names[i]);
        free(names[i]);
        if (!(f = fopen(path, "r"))) continue;
        while (fgets(line, sizeof line, f)) {
            chomp(line);
            if (!strncmp(line, "DISPLAY:", 8)) copystr(t->display, sizeof t->display, line + 8);
            else if (!strncmp(line, "FLAGS:", 6)) t->flags = atoi(line + 6);
            else if (!strncmp(line, "FIELD:", 6) && t->nfields < MAXFIELDS && split(line + 6, '|', parts, 6) == 6) {
                field_t *fd = &t->fields[t->nfields++];
                copystr(fd->name, sizeof fd->name, parts[0]);
                copystr(fd->display, sizeof fd->display, parts[1]);
                copystr(fd->comment, sizeof fd->comment, parts[2]);
                fd->type = atoi(parts[3]); fd->maxlen = atoi(parts[4]); fd->flags = atoi(parts[5]);
            } else if (!strncmp(line, "LINK:", 5) && t->nlinks < MAXLINKS && split(line + 5, '|', parts, 4) == 4) {
                link_t *lk = &t->links[t->nlinks++];
                copystr(lk->description, sizeof lk->description, parts[0]);
                copystr(lk->dest, sizeof lk->dest, parts[1]);
                lk->src = atoi(parts[2]); lk->destfield = atoi(parts[3]);
            }
        }
        fclose(f);
    }
}

static doctype_t *typebyhandle(int h)
{
    if (ntypes < 0) loadtypes();
    return (h >= TYPEBASE && h < TYPEBASE + ntypes) ? &types[h - TYPEBASE] : NULL;
}

static doctype_t *typebyname(const char *name)
{
    int i;
    if (ntypes < 0) loadtypes();
    for (i = 0; i < ntypes; i++) if (!strcasecmp(types[i].name, name)) return &types[i];
    return NULL;
}

static field_t *fieldbyname(doctype_t *t, const char *name)
{
    int i;
    for (i = 0; i < t->nfields; i++) if (!strcasecmp(t->fields[i].name, name)) return &t->fields[i];
    return NULL;
}

static field_t *fieldat(int hdoctype, int pos)
{
    doctype_t *t = typebyhandle(hdoctype);
    return (t && pos >= 0 && pos < t->nfields) ? &t->fields[pos] : NULL;
}

static int loggedon(int conn)
{
    return conn > 0 && conn <= MAXCONN && connections[conn - 1] > 0;
}

static long copyfile(const char *from, const char *to)
{
    char buffer[8192];
    size_t n;
    long total = 0;
    FILE *in = fopen(from, "rb"), *out = in ? fopen(to, "wb") : NULL;
    if (!out) { if (in) fclose(in); return -1; }
    while ((n = fread(buffer, 1, sizeof buffer, in)) > 0) total += fwrite(buffer, 1, n, out);
    fclose(in);
    fclose(out);
    return total;
}

static long filesize(const char *path)
{
    struct stat st;
    return stat(path, &st) == 0 ? (long)st.st_size : -1;
}

/* ---------------------------------------------------------------- connection and session */

void UseMessageBoxErrors(int value) { (void)value; }

int DbCSConnect(const char *servername, int port)
{
    struct stat st;
    int i;
    (void)servername; (void)port;
    if (!store() || stat(store(), &st) != 0 || !S_ISDIR(st.st_mode)) return 0;
    for (i = 0; i < MAXCONN; i++)
        if (connections[i] == 0) { connections[i] = -1; return i + 1; }
    return 0;
}

int DbCSDisconnect(int conn)
{
    if (conn <= 0 || conn > MAXCONN || connections[conn - 1] == 0) return -1;
    connections[conn - 1] = 0;
    return 0;
}

int DbCSLogon(int conn, const char *user, const char *password, int *failreason)
{
    char path[4096], line[512], *parts[2];
    int known = 0;
    FILE *f;

    *failreason = 6;
    if (conn <= 0 || conn > MAXCONN || !connections[conn - 1] || !user || !password) return 0;
    storepath(path, sizeof path, "users.txt");
    if (!(f = fopen(path, "r"))) { *failreason = 3; return 0; }
    while (fgets(line, sizeof line, f)) {
        chomp(line);
        if (split(line, ':', parts, 2) == 2 && !strcasecmp(parts[0], user) && !strcmp(parts[1], password)) known = 1;
    }
    fclose(f);
    if (!known) { *failreason = 1; return 0; }
    if (nsessions == MAXCONN) { *failreason = 2; return 0; }
    sessions[nsessions++] = nextsid;
    connections[conn - 1] = nextsid;
    *failreason = 0;
    return nextsid++;
}

int DbCSSetLogonToken(int conn, int sid)
{
    int i;
    if (conn <= 0 || conn > MAXCONN || !connections[conn - 1]) return -1;
    if (sid == 0) { connections[conn - 1] = -1; return 0; }
    for (i = 0; i < nsessions; i++)
        if (sessions[i] == sid) { connections[conn - 1] = sid; return 0; }
    return -1;
}

int DbCSLogoff(int conn)
{
    int i, sid;
    if (!loggedon(conn)) return -1;
    sid = connections[conn - 1];
    for (i = 0; i < nsessions; i++)
        if (sessions[i] == sid) sessions[i] = sessions[--nsessions];
    connections[conn - 1] = -1;
    return 0;
}

int DbCSServerVersion(int conn)
{
    char path[4096];
    int version = -1;
    FILE *f;
    if (conn <= 0 || conn > MAXCONN || !connections[conn - 1]) return -1;
    storepath(path, sizeof path, "version.txt");
    if ((f = fopen(path, "r"))) { if (fscanf(f, "%d", &version) != 1) version = -1; fclose(f); }
    return version;
}

int DbCSFELogMessage(int conn, const char *source, const char *msg)
{
    char path[4096];
    FILE *f;
    if (conn <= 0 || conn > MAXCONN || !connections[conn - 1]) return -1;
    storepath(path, sizeof path, "log.txt");
    if (!(f = fopen(path, "a"))) return -1;
    fprintf(f, "%s: %s\n", source ? source : "", msg ? msg : "");
    fclose(f);
    return 0;
}

int DbCSHasServerDefFile(int conn, const char *name)
{
    (void)conn;
    return typebyname(name) != NULL;
}

/* ---------------------------------------------------------------- document types and fields */

int DbCSGetNumDocumentTypes(int conn)
{
    if (!loggedon(conn)) return -1;
    ntypes = -1;
    loadtypes();
    return ntypes;
}

int DbCSGetDocumentTypeN(int conn, int n)
{
    if (!loggedon(conn)) return 0;
    if (ntypes < 0) loadtypes();
    if (n == -1) return ntypes > 0;
    return (n >= 0 && n < ntypes) ? TYPEBASE + n : 0;
}

int DbCSGetDocumentTypeName(int h, char *buf, int buflen)
{
    doctype_t *t = typebyhandle(h);
    if (!t) return 0;
    copystr(buf, buflen, t->name);
    return 1;
}

int DbCSGetDocumentTypeDisplayName(int h, char *buf, int buflen)
{
    doctype_t *t = typebyhandle(h);
    if (!t) return 0;
    copystr(buf, buflen, t->display);
    return 1;
}

void DbCSReleaseDocumentTypeHandle(int h) { (void)h; }

int DbCSGetDocumentFlags(int h) { doctype_t *t = typebyhandle(h); return t ? t->flags : 0; }

int DbCSGetNumFields(int h) { doctype_t *t = typebyhandle(h); return t ? t->nfields : 0; }

int DbCSGetFieldName(int h, int pos, char *buf, int buflen)
{
    field_t *f = fieldat(h, pos);
    if (!f) return 0;
    copystr(buf, buflen, f->name);
    return 1;
}

int DbCSGetFieldDisplayName(int h, int pos, char *buf, int buflen)
{
    field_t *f = fieldat(h, pos);
    if (!f) return 0;
    copystr(buf, buflen, f->display);
    return 1;
}

int DbCSGetFieldComment(int h, int pos, char *buf, int buflen)
{
    field_t *f = fieldat(h, pos);
    if (!f) return 0;
    copystr(buf, buflen, f->comment);
    return 1;
}

int DbCSGetFieldMaxLen(int h, int pos) { field_t *f = fieldat(h, pos); return f ? f->maxlen : 0; }

int DbCSGetFieldSize(int h, int pos)
{
    field_t *f = fieldat(h, pos);
    if (!f) return 0;
    return (f->type == 9 || f->type == 10) ? f->maxlen + 1 : 4;
}

int DbCSGetFieldType(int h, int pos, int *maxlen)
{
    field_t *f = fieldat(h, pos);
    if (!f) return 0;
    *maxlen = f->maxlen;
    return f->type;
}

int DbCSGetFieldFlags(int h, int pos) { field_t *f = fieldat(h, pos); return f ? f->flags : 0; }

/* ---------------------------------------------------------------- links */

int CreateLinkSearch(int conn, const char *tablename)
{
    doctype_t *t = typebyname(tablename);
    if (!loggedon(conn) || !t) return 0;
    return TYPEBASE + (int)(t - types);
}

int DbCSGetLinks(int conn, int hsearch, int *numlinks)
{
    doctype_t *t = typebyhandle(hsearch);
    *numlinks = 0;
    if (!loggedon(conn) || !t) return 0;
    *numlinks = t->nlinks;
    return hsearch;
}

static link_t *linkat(int hbuf, int n)
{
    doctype_t *t = typebyhandle(hbuf);
    return (t && n >= 0 && n < t->nlinks) ? &t->links[n] : NULL;
}

int DbCSGetLinkNDescription(int hbuf, int n, char *buf, int maxlen)
{
    link_t *l = linkat(hbuf, n);
    if (!l) return 0;
    copystr(buf, maxlen, l->description);
    return 1;
}

int DbCSGetLinkNDestTable(int hbuf, int n, char *buf, int maxlen)
{
    link_t *l = linkat(hbuf, n);
    if (!l) return 0;
    copystr(buf, maxlen, l->dest);
    return 1;
}

int DbCSGetLinkNSrcField(int hbuf, int n) { link_t *l = linkat(hbuf, n); return l ? l->src : -1; }

int DbCSGetLinkNDestField(int hbuf, int n) { link_t *l = linkat(hbuf, n); return l ? l->destfield : -1; }

void DbCSFreeBuffer(int hbuf) { (void)hbuf; }

int DbCSEndLinkSearch(int conn, int hsearch) { (void)conn; (void)hsearch; return 0; }

/* ---------------------------------------------------------------- tags and validation */

typedef struct { char name[128]; char value[1024]; } tag_t;

/* Reads "TYPE\nNAME:value\n..." (a tag block or a tag file's text) into the type name and tags. */
static int parsetags(const char *text, char *type, size_t typesize, tag_t *tags, int max)
{
    char *copy = strdup(text ? text : ""), *line, *rest = NULL, *colon;
    int n = 0, first = 1;
    type[0] = 0;
    for (line = strtok_r(copy, "\n", &rest); line; line = strtok_r(NULL, "\n", &rest)) {
        chomp(line);
        if (first) { copystr(type, typesize, line); first = 0; continue; }
        if (!(colon = strchr(line, ':')) || colon == line || n == max) continue;
        *colon = 0;
        copystr(tags[n].name, sizeof tags[n].name, line);
        copystr(tags[n].value, sizeof tags[n].value, colon + 1);
        n++;
    }
    free(copy);
    return n;
}

static char *readfile(const char *path)
{
    long size = filesize(path);
    char *text;
    FILE *f = size >= 0 ? fopen(path, "rb") : NULL;
    if (!f) return NULL;
    text = calloc(size + 1, 1);
    if (fread(text, 1, size, f) != (size_t)size) { free(text); text = NULL; }
    fclose(f);
    return text;
}

static int isdate(const char *v)
{
    int d, m, y, days[] = { 31, 29, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 };
    char end;
    if (sscanf(v, "%2d/%2d/%4d%c", &d, &m, &y, &end) != 3 || strlen(v) != 10) return 0;
    return m >= 1 && m <= 12 && d >= 1 && d <= days[m - 1] && (m != 2 || d < 29 || (y % 4 == 0 && (y % 100 != 0 || y % 400 == 0)));
}

/* The validation code of a value for its field (0 when valid), with its message. */
static int checkvalue(field_t *f, const char *v, char *msg, size_t size)
{
    char *end;
    if (!*v) {
        if (f->flags & 4) { snprintf(msg, size, "%s is required", f->display); return 1; }
        return 0;
    }
    if (f->maxlen > 0 && (int)strlen(v) > f->maxlen) { snprintf(msg, size, "%s is longer than %d characters", f->display, f->maxlen); return 2; }
    if (f->type >= 1 && f->type <= 7) { strtol(v, &end, 10); if (*end) { snprintf(msg, size, "%s must be a whole number", f->display); return 3; } }
    if (f->type == 8) { strtod(v, &end); if (*end) { snprintf(msg, size, "%s must be a number", f->display); return 3; } }
    if (f->type == 10 && !isdate(v)) { snprintf(msg, size, "%s must be a date dd/mm/yyyy", f->display); return 4; }
    return 0;
}

/* One FIELD:code:message line per failing tag, within buflen; returns the characters written. */
static int validate(doctype_t *t, const char *tagblock, char *buf, int buflen)
{
    char type[128], msg[512], line[700];
    tag_t tags[MAXFIELDS];
    int n = parsetags(tagblock, type, sizeof type, tags, MAXFIELDS), i, used = 0, code;
    field_t *f;
    if (buflen > 0) buf[0] = 0;
    for (i = 0; i < n; i++) {
        if (!(f = fieldbyname(t, tags[i].name)) || !(code = checkvalue(f, tags[i].value, msg, sizeof msg))) continue;
        snprintf(line, sizeof line, "%s:%d:%s\n", f->name, code, msg);
        if (used + (int)strlen(line) >= buflen) break;
        strcpy(buf + used, line);
        used += strlen(line);
    }
    return used;
}

int DbCSClientValidateEx(int h, char *buf, const char *tagblock, int displayname, int restrictdate)
{
    doctype_t *t = typebyhandle(h);
    (void)displayname; (void)restrictdate;
    return t ? validate(t, tagblock, buf, 4000) : -1;
}

int DbCSClientValidate(int h, char *buf, const char *tagblock)
{
    return DbCSClientValidateEx(h, buf, tagblock, 0, 0);
}

static int writeresult(const char *resultfile, const char *text)
{
    char path[4096];
    FILE *f;
    copystr(path, sizeof path, resultfile);
    slashes(path);
    if (!(f = fopen(path, "w"))) return -1;
    fputs(text, f);
    fclose(f);
    return 0;
}

int DbCSServerValidate(int conn, const char *resultfile, const char *tagblock, int useadddoc)
{
    char type[128], errors[4000], result[4200];
    tag_t tags[1];
    doctype_t *t;
    (void)useadddoc;
    if (!loggedon(conn)) return -1;
    parsetags(tagblock, type, sizeof type, tags, 0);
    if (!(t = typebyname(type))) snprintf(result, sizeof result, "VALID:0:Unknown document type %s\n", type);
    else if (validate(t, tagblock, errors, sizeof errors) > 0) {
        char *message = strchr(strchr(errors, ':') + 1, ':') + 1;
        chomp(message);
        snprintf(result, sizeof result, "VALID:0:%s\n", message);
    } else snprintf(result, sizeof result, "VALID:1\n");
    return writeresult(resultfile, result);
}

/* Rows of the type whose tags hold every value given in the block: their field values, one
 * FIELD:value line each, then a form feed and the VALID status on a line of its own. */
int DbCSLookup(int conn, const char *resultfile, const char *tagblock, int cmd)
{
    char type[128], rowtype[128], path[4096], *result, *text;
    tag_t given[MAXFIELDS], row[MAXFIELDS];
    int ngiven, nrow, i, j, k, matches = 0, ok;
    size_t used = 0, size = 65536;
    doctype_t *t;
    struct dirent *entry;
    DIR *dir;
    (void)cmd;

    if (!loggedon(conn)) return -1;
    ngiven = parsetags(tagblock, type, sizeof type, given, MAXFIELDS);
    if (!(t = typebyname(type))) return writeresult(resultfile, "\f\nVALID:0:Unknown document type\n");
    result = calloc(size, 1);
    storepath(path, sizeof path, "blobs");
    if ((dir = opendir(path))) {
        while ((entry = readdir(dir))) {
            if (!strstr(entry->d_name, ".tag")) continue;
            storepath(path, sizeof path, "blobs/%s", entry->d_name);
            if (!(text = readfile(path))) continue;
            nrow = parsetags(text, rowtype, sizeof rowtype, row, MAXFIELDS);
            free(text);
            if (strcasecmp(rowtype, t->name)) continue;
            for (ok = 1, i = 0; ok && i < ngiven; i++) {
                if (!given[i].value[0]) continue;
                for (ok = 0, j = 0; j < nrow; j++)
                    if (!strcasecmp(row[j].name, given[i].name) && !strcmp(row[j].value, given[i].value)) ok = 1;
            }
            if (!ok) continue;
            matches++;
            for (k = 0; k < t->nfields; k++)
                for (j = 0; j < nrow; j++)
                    if (!strcasecmp(row[j].name, t->fields[k].name) && used + strlen(row[j].name) + strlen(row[j].value) + 3 < size)
                        used += sprintf(result + used, "%s%s:%s", used ? "\n" : "", t->fields[k].name, row[j].value);
        }
        closedir(dir);
    }
    if (used + 64 < size)
        sprintf(result + used, matches ? "\f\nVALID:1\n" : "\f\nVALID:0:No matching document\n");
    i = writeresult(resultfile, result);
    free(result);
    return i;
}

/* ---------------------------------------------------------------- deposit */

int DbCSGetBLOBTypeFromName(int conn, const char *name, char *err)
{
    char path[4096], line[256], *parts[2];
    int type = 0;
    FILE *f;
    (void)conn; (void)err;
    storepath(path, sizeof path, "blobtypes.txt");
    if (!(f = fopen(path, "r"))) return 0;
    while (fgets(line, sizeof line, f)) {
        chomp(line);
        if (split(line, ':', parts, 2) == 2 && !strcasecmp(parts[0], name)) type = atoi(parts[1]);
    }
    fclose(f);
    return type;
}

/* The next BLOB number: one past the highest deposited. */
static int nextblob(void)
{
    char path[4096];
    struct dirent *entry;
    DIR *dir;
    int n = 0;
    storepath(path, sizeof path, "blobs");
    mkdir(path, 0755);
    if ((dir = opendir(path))) {
        while ((entry = readdir(dir))) if (atoi(entry->d_name) > n) n = atoi(entry->d_name);
        closedir(dir);
    }
    return n + 1;
}

/* Checks the session and the tag file's document type, and stores the tags and type of BLOB n. */
static int storetags(int conn, const char *tagfile, int type, int n)
{
    char path[4096], to[4096], doctype[128], *text;
    tag_t tags[1];
    FILE *f;
    if (!loggedon(conn)) return 1;
    copystr(path, sizeof path, tagfile);
    slashes(path);
    if (!(text = readfile(path))) return 4;
    parsetags(text, doctype, sizeof doctype, tags, 0);
    free(text);
    if (!typebyname(doctype)) return 2;
    storepath(to, sizeof to, "blobs/%d.tag", n);
    if (copyfile(path, to) < 0) return 5;
    storepath(to, sizeof to, "blobs/%d.type", n);
    if (!(f = fopen(to, "w"))) return 5;
    fprintf(f, "%d\n", type);
    fclose(f);
    return 0;
}

int UniversalAddSingleDocument(int conn, const char *tagfile, const char *blobfile, const char *fts, int type, const char *source, int *handle)
{
    char from[4096], to[4096];
    int n = nextblob(), status;
    (void)fts; (void)source;
    copystr(from, sizeof from, blobfile);
    slashes(from);
    if (filesize(from) < 0) return 3;
    if ((status = storetags(conn, tagfile, type, n)) != 0) return status;
    storepath(to, sizeof to, "blobs/%d.dat", n);
    if (copyfile(from, to) < 0) return 5;
    *handle = n;
    return 0;
}

/* list: the document list file, then each page file, separated by newlines. */
int UniversalAddCompoundDocument(int conn, const char *tagfile, const char *list, const char *fts, int type, const char *source, int *handle)
{
    char *files = strdup(list ? list : ""), *file, *rest = NULL, to[4096];
    int n = nextblob(), status = 0, first = 1;
    (void)fts; (void)source;
    slashes(files);
    for (file = strtok_r(files, "\n", &rest); file && !status; file = strtok_r(NULL, "\n", &rest))
        if (filesize(file) < 0) status = 3;
    free(files);
    if (status || (status = storetags(conn, tagfile, type, n)) != 0) return status;
    storepath(to, sizeof to, "blobs/%d", n);
    mkdir(to, 0755);
    files = strdup(list);
    slashes(files);
    for (file = strtok_r(files, "\n", &rest); file && !status; file = strtok_r(NULL, "\n", &rest)) {
        const char *base = strrchr(file, '/') ? strrchr(file, '/') + 1 : file;
        storepath(to, sizeof to, "blobs/%d/%s", n, first ? "list.dl" : base);
        if (copyfile(file, to) < 0) status = 5;
        first = 0;
    }
    free(files);
    *handle = n;
    return status;
}

/* ---------------------------------------------------------------- fetching BLOBs */

int DbCSGetBLOBType(int conn, int blob)
{
    char path[4096];
    int type = 0;
    FILE *f;
    if (!loggedon(conn)) return 0;
    storepath(path, sizeof path, "blobs/%d.type", blob);
    if ((f = fopen(path, "r"))) { if (fscanf(f, "%d", &type) != 1) type = 0; fclose(f); }
    return type;
}

/* The file of side pos (1-based) of document list BLOB blob, or "" when there is none. */
static void listside(int blob, int pos, char *out, size_t size)
{
    char path[4096], line[1024], *parts[4];
    int side = 0, i, header = 1;
    FILE *f;
    out[0] = 0;
    storepath(path, sizeof path, "blobs/%d/list.dl", blob);
    if (!(f = fopen(path, "r"))) return;
    while (fgets(line, sizeof line, f)) {
        chomp(line);
        if (header) { header = 0; continue; }
        if (split(line, ',', parts, 4) < 3) continue;
        for (i = 0; i <= 2; i += 2) {
            char *name = parts[i];
            while (*name == ' ' || *name == '"') name++;
            name[strcspn(name, "\"")] = 0;
            if (*name && ++side == pos) storepath(out, size, "blobs/%d/%s", blob, name);
        }
    }
    fclose(f);
}

static int isfolder(int blob)
{
    char path[4096];
    struct stat st;
    storepath(path, sizeof path, "blobs/%d", blob);
    return stat(path, &st) == 0 && S_ISDIR(st.st_mode);
}

int DbCSConvertBLOB(int conn, int blob, int format, int rotation)
{
    char path[4096];
    int pages = 0;
    TIFF *tif;
    (void)format; (void)rotation;
    if (!loggedon(conn)) return -1;
    while (isfolder(blob)) {
        listside(blob, pages + 1, path, sizeof path);
        if (!path[0]) return pages;
        pages++;
    }
    storepath(path, sizeof path, "blobs/%d.dat", blob);
    if (filesize(path) < 0) return -1;
    TIFFSetWarningHandler(NULL);
    TIFFSetErrorHandler(NULL);
    if (!(tif = TIFFOpen(path, "r"))) return 1;
    pages = TIFFNumberOfDirectories(tif);
    TIFFClose(tif);
    return pages;
}

int DbCSGetContainerEntry(int conn, int blob, const char *localname, int pgno)
{
    char from[4096], to[4096];
    (void)pgno;
    if (!loggedon(conn)) return -1;
    storepath(from, sizeof from, "blobs/%d/list.dl", blob);
    copystr(to, sizeof to, localname);
    slashes(to);
    return (int)copyfile(from, to);
}

/* Writes a JPEG file as a one-page RGB TIFF through libjpeg and libtiff; returns 1 on success. */
static int jpegtotiff(FILE *in, const char *to)
{
    struct jpeg_decompress_struct cinfo;
    struct jpeg_error_mgr jerr;
    JSAMPROW row;
    TIFF *out;
    int ok = 1;
    cinfo.err = jpeg_std_error(&jerr);
    jpeg_create_decompress(&cinfo);
    jpeg_stdio_src(&cinfo, in);
    jpeg_read_header(&cinfo, TRUE);
    cinfo.out_color_space = JCS_RGB;
    jpeg_start_decompress(&cinfo);
    if (!(out = TIFFOpen(to, "w"))) { jpeg_destroy_decompress(&cinfo); return 0; }
    TIFFSetField(out, TIFFTAG_IMAGEWIDTH, cinfo.output_width);
    TIFFSetField(out, TIFFTAG_IMAGELENGTH, cinfo.output_height);
    TIFFSetField(out, TIFFTAG_BITSPERSAMPLE, 8);
    TIFFSetField(out, TIFFTAG_SAMPLESPERPIXEL, 3);
    TIFFSetField(out, TIFFTAG_PHOTOMETRIC, PHOTOMETRIC_RGB);
    TIFFSetField(out, TIFFTAG_PLANARCONFIG, PLANARCONFIG_CONTIG);
    TIFFSetField(out, TIFFTAG_ROWSPERSTRIP, TIFFDefaultStripSize(out, 0));
    row = malloc(cinfo.output_width * 3);
    while (cinfo.output_scanline < cinfo.output_height) {
        jpeg_read_scanlines(&cinfo, &row, 1);
        if (TIFFWriteScanline(out, row, cinfo.output_scanline - 1, 0) < 0) ok = 0;
    }
    free(row);
    jpeg_finish_decompress(&cinfo);
    jpeg_destroy_decompress(&cinfo);
    TIFFClose(out);
    return ok;
}

/* A stored JPEG comes back as itself where JPEG (format 1) is asked for, else as a TIFF page. */
int DbCSGetConvertedBLOBPage(int conn, int blob, const char *localname, int pos, int format)
{
    char from[4096], to[4096];
    unsigned char magic[2] = { 0 };
    TIFF *in, *out;
    FILE *f;
    int ok, isjpeg;
    if (!loggedon(conn)) return -1;
    if (isfolder(blob)) listside(blob, pos, from, sizeof from);
    else storepath(from, sizeof from, "blobs/%d.dat", blob);
    copystr(to, sizeof to, localname);
    slashes(to);
    if (from[0] && (f = fopen(from, "rb"))) {
        isjpeg = fread(magic, 1, 2, f) == 2 && magic[0] == 0xFF && magic[1] == 0xD8;
        rewind(f);
        ok = (isjpeg && format != 1) ? jpegtotiff(f, to) : 1;
        fclose(f);
        if (isjpeg && format == 1) return (int)copyfile(from, to);
        if (isjpeg) return ok ? (int)filesize(to) : -1;
    }
    TIFFSetWarningHandler(NULL);
    if (!from[0] || !(in = TIFFOpen(from, "r"))) return -1;
    ok = TIFFSetDirectory(in, isfolder(blob) ? 0 : pos - 1) && (out = TIFFOpen(to, "w")) != NULL;
    if (ok) { ok = copy_page(in, out); TIFFClose(out); }
    TIFFClose(in);
    return ok ? (int)filesize(to) : -1;
}

int DbCSGetBLOB(int conn, int blob, const char *localname)
{
    char from[4096], to[4096];
    if (!loggedon(conn)) return -1;
    storepath(from, sizeof from, "blobs/%d.dat", blob);
    copystr(to, sizeof to, localname);
    slashes(to);
    return (int)copyfile(from, to);
}

/* ---------------------------------------------------------------- MIME types */

typedef struct { int type; char extn[16], name[256]; } mime_t;
static mime_t mimes[MAXTYPES];
static int nmimes;

/* Loads the MIME types (1000 and over) of blobtypes.txt; returns their count. */
int DbCSGetBLOBMimeArray(int conn, char *err)
{
    char path[4096], line[512], *parts[3];
    FILE *f;
    (void)err;
    if (!loggedon(conn)) return -1;
    nmimes = 0;
    storepath(path, sizeof path, "blobtypes.txt");
    if (!(f = fopen(path, "r"))) return -1;
    while (fgets(line, sizeof line, f) && nmimes < MAXTYPES) {
        chomp(line);
        if (split(line, ':', parts, 3) < 3 || atoi(parts[1]) < 1000) continue;
        mimes[nmimes].type = atoi(parts[1]);
        copystr(mimes[nmimes].extn, sizeof mimes[nmimes].extn, parts[0]);
        copystr(mimes[nmimes].name, sizeof mimes[nmimes].name, parts[2]);
        nmimes++;
    }
    fclose(f);
    return nmimes;
}

/* The loaded entry of a type: its extension into extn (16 characters), its index returned. */
int GetExtnFromBLOBType(int type, char *extn)
{
    int i;
    for (i = 0; i < nmimes; i++)
        if (mimes[i].type == type) { copystr(extn, 16, mimes[i].extn); return i; }
    return -1;
}

int GetBMSName(int index, char *name)
{
    if (index < 0 || index >= nmimes) return 0;
    copystr(name, 1024, mimes[index].name);
    return (int)strlen(name);
}
