/* Stand-in for tifmulti.dll, which can't be had here: Tiff_Singles_to_Multi joins the TIFF files
 * of a CR-LF separated list into one multi-page TIFF, every page of every file in order, handing
 * the work to libtiff. Backslashes in the paths are taken as folder separators. Returns 1 on
 * success and 0 on failure. */
#include <stdlib.h>
#include <string.h>

static void slashes(char *path)
{
    for (; *path; path++)
        if (*path == '\\') *path = '/';
}

#include "tiffpage.h"

int Tiff_Singles_to_Multi(const char *files, const char *fileout)
{
    char *list = strdup(files), *outname = strdup(fileout), *name, *rest = NULL;
    TIFF *out, *in;
    int ok = 1, pages = 0;

    slashes(list);
    slashes(outname);
    out = TIFFOpen(outname, "w");
    for (name = strtok_r(list, "\r\n", &rest); ok && out && name; name = strtok_r(NULL, "\r\n", &rest)) {
        in = TIFFOpen(name, "r");
        if (!in) { ok = 0; break; }
        do {
            ok = copy_page(in, out);
            pages++;
        } while (ok && TIFFReadDirectory(in));
        TIFFClose(in);
    }
    if (out) TIFFClose(out);
    free(list);
    free(outname);
    return out && ok && pages > 0;
}
