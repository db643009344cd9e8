/* Stand-in for tifmulti.dll, which can't be had here: Tiff_Singles_to_Multi joins the TIFF files
 * of a CR-LF separated list into one multi-page TIFF, every page of every file in order, handing
 * the work to libtiff. Backslashes in the paths are taken as folder separators. Returns 1 on
 * success and 0 on failure. */
#include <stdlib.h>
#include <string.h>
#include <tiffio.h>

static void slashes(char *path)
{
    for (; *path; path++)
        if (*path == '\\') *path = '/';
}

static int copy_page(TIFF *in, TIFF *out)
{
    uint32_t width, length, row;
    uint16_t bps = 1, spp = 1, photometric = 0, compression = 1, planar = 1, unit = 2, extra = 0, *extratypes;
    float xres, yres;
    tdata_t line;
    int ok = 1;

    TIFFGetField(in, TIFFTAG_IMAGEWIDTH, &width);
    TIFFGetField(in, TIFFTAG_IMAGELENGTH, &length);
    TIFFGetFieldDefaulted(in, TIFFTAG_BITSPERSAMPLE, &bps);
    TIFFGetFieldDefaulted(in, TIFFTAG_SAMPLESPERPIXEL, &spp);
    TIFFGetField(in, TIFFTAG_PHOTOMETRIC, &photometric);
    TIFFGetFieldDefaulted(in, TIFFTAG_COMPRESSION, &compression);
    TIFFGetFieldDefaulted(in, TIFFTAG_PLANARCONFIG, &planar);
    TIFFSetField(out, TIFFTAG_IMAGEWIDTH, width);
    TIFFSetField(out, TIFFTAG_IMAGELENGTH, length);
    TIFFSetField(out, TIFFTAG_BITSPERSAMPLE, bps);
    TIFFSetField(out, TIFFTAG_SAMPLESPERPIXEL, spp);
    TIFFSetField(out, TIFFTAG_PHOTOMETRIC, photometric);
    TIFFSetField(out, TIFFTAG_COMPRESSION, compression);
    TIFFSetField(out, TIFFTAG_PLANARCONFIG, planar);
    if (TIFFGetField(in, TIFFTAG_EXTRASAMPLES, &extra, &extratypes))
        TIFFSetField(out, TIFFTAG_EXTRASAMPLES, extra, extratypes);
    if (TIFFGetField(in, TIFFTAG_XRESOLUTION, &xres) && TIFFGetField(in, TIFFTAG_YRESOLUTION, &yres)) {
        TIFFGetFieldDefaulted(in, TIFFTAG_RESOLUTIONUNIT, &unit);
        TIFFSetField(out, TIFFTAG_XRESOLUTION, xres);
        TIFFSetField(out, TIFFTAG_YRESOLUTION, yres);
        TIFFSetField(out, TIFFTAG_RESOLUTIONUNIT, unit);
    }
    TIFFSetField(out, TIFFTAG_SUBFILETYPE, FILETYPE_PAGE);
    TIFFSetField(out, TIFFTAG_ROWSPERSTRIP, TIFFDefaultStripSize(out, 0));
    line = _TIFFmalloc(TIFFScanlineSize(in));
    for (row = 0; ok && row < length; row++)
        ok = TIFFReadScanline(in, line, row, 0) >= 0 && TIFFWriteScanline(out, line, row, 0) >= 0;
    _TIFFfree(line);
    return ok && TIFFWriteDirectory(out);
}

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
