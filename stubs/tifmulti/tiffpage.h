/* Copies the current page (directory) of one TIFF into a new page of another, through libtiff.
 * Shared by the tifmulti and dbcsarchive stand-ins. */
#include <tiffio.h>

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
