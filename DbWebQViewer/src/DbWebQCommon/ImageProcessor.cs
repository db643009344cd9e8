/*
 * Turns image streams into TIFF, JPEG or raw files on disk and records each file it writes in
 * m_filenames. The save methods append their output path to that list. The join methods merge the
 * listed files into one multi-page TIFF and replace the list with that single path. Dispose
 * deletes every listed file. Callers therefore save the pages first, then join them, then call
 * Dispose once the files are no longer needed. ConvertToBitonal stands apart from this flow and
 * only returns a new 1-bit bitmap.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.IO;
using System.Text;

namespace DbWebQCommon
{
    public class ImageProcessor
    {
        /// <summary>
        /// Paths written by this instance, in save order. The join methods take them as pages in
        /// this order, and Dispose deletes them.
        /// </summary>
        private List<string> m_filenames = new List<string>();

        /// <summary>
        /// Path of the last joined output; set to null when a join finds a missing input.
        /// </summary>
        private string m_multiname = null;

        public List<string> FileNames
        {
            get { return m_filenames; }
        }

        /// <summary>
        /// True once a file has been saved or joined and not yet released by Dispose.
        /// </summary>
        public bool ImagesCached()
        {
            bool bRet = false;

            if (m_filenames.Count > 0)
                bRet = true;

            return (bRet);
        }

        // New function to join images using tifmulti.

        public void JoinTIFFImagesUsingTifMulti(string outfile)
        {
            // Builds the input for the native tifmulti routine by joining the paths with CR LF and
            // no trailing separator; two files give "a.tif\r\nb.tif".
            int nCt = 0;

            string sTiffstring = "";

            int nRet = 0;

            foreach (string s in m_filenames)
            {
                // Every listed file must exist before the native call; when one is missing, the
                // list is left unchanged.
                if (!File.Exists(s))
                {  // delete the multi image file name at global data
                    m_multiname = null;

                   throw new Exception("Tifmulti, unable to perform image joining process due to missing data.");
                }

                sTiffstring += s;

                if (nCt < m_filenames.Count - 1)
                    sTiffstring += "\r\n"; ;

                nCt++;
            }

            // The native routine signals failure with 0; any other value counts as success.
            nRet = DbWebQCommon.TifMulti.Tiff_Singles_to_Multi(sTiffstring, outfile);

            if (nRet == 0)
			{
				throw new Exception("Tifmulti, error occurred generating multi-page tif image " + outfile);
			}

			m_multiname = outfile;

			// The input files stay on disk but leave the list, so a later Dispose deletes only the
			// joined file.
			m_filenames.Clear();

			m_filenames.Add(m_multiname);
        }

        /// <summary>
        /// Joins the listed files into one multi-page TIFF through GDI+. The first image is saved
        /// with MultiFrame, each later image is appended with FrameDimensionPage, and a Flush after
        /// the last one finishes the file. Any failure is rethrown wrapped around the original
        /// exception text.
        /// </summary>
        public void JoinTIFFImages(string outfile, EncoderValue tiffcompression)
        {
            int nCt = 0;
            Bitmap firstBitmap = null;
            Bitmap subbitMap = null;

            try
            {
                // A single file is copied byte for byte, so tiffcompression is not applied in this
                // case.
                if (m_filenames.Count == 1)
                { // no need to create a multi-image
                    File.Copy(m_filenames[0], outfile, true);

                    m_multiname = outfile;

                    m_filenames.Clear();

                    m_filenames.Add(m_multiname);

                    return;
                }

                ImageCodecInfo info = GetCodecForMimeType("image/tiff");

                if (info == null)
                {
                    throw new Exception("Unable to save to TIFF compression");
                }

                System.Drawing.Imaging.Encoder enc = System.Drawing.Imaging.Encoder.SaveFlag;

                EncoderParameters ep = new EncoderParameters(2);

                // Param[0] is reused: MultiFrame for the first save, then FrameDimensionPage for
                // each added page, and Flush at the end. Param[1] keeps the compression for every
                // frame.
                ep.Param[0] = new EncoderParameter(enc, (long)EncoderValue.MultiFrame);

                ep.Param[1] = new EncoderParameter(System.Drawing.Imaging.Encoder.Compression, (long)tiffcompression);

                // get a reference to the image frame dimension list

                foreach (string s in m_filenames)
                {
                    // A missing file aborts the join before the list is replaced, so the saved
                    // inputs can still be removed by Dispose.
                    if (!File.Exists(s))
                    {  // delete the multi image file name at global data
                        m_multiname = null;

                        throw new Exception("Unable to perform image joining process due to missing data.");
                    }

                    if (nCt == 0)
                    {
                        firstBitmap = (Bitmap)Image.FromFile(s);

                        // firstBitmap stays open for the whole loop, because every later SaveAdd
                        // writes through it.
                        firstBitmap.Save(outfile, info, ep);
                    }
                    else
                    {
                        subbitMap = (Bitmap)Image.FromFile(s);

                        ep.Param[0] = new EncoderParameter(enc, (long)EncoderValue.FrameDimensionPage);

                        firstBitmap.SaveAdd(subbitMap, ep);

                        // Each added page is released right after it is appended.
                        subbitMap.Dispose();
                    }

                    // Runs after the last file has been written, to close the multi-frame output.
                    if (nCt == m_filenames.Count - 1)
                    {
                        ep.Param[0] = new EncoderParameter(enc, (long)EncoderValue.Flush);

                        firstBitmap.SaveAdd(ep);
                    }

                    nCt++;
                }

                m_multiname = outfile;

                m_filenames.Clear();

                // An image loaded with Image.FromFile keeps its source file open until it is
                // disposed here.
                if (firstBitmap != null)
                    firstBitmap.Dispose();

                m_filenames.Add(m_multiname);
            }
            catch (Exception dbe)
            {
                // The open images are released so their files are not left locked.
                if (subbitMap != null) subbitMap.Dispose();
                if (firstBitmap != null) firstBitmap.Dispose();
                throw new Exception("Failed during image join operation, " + dbe.ToString());
            }
        }

        /// <summary>
        /// Copies the stream to outfile in 2048-byte blocks without decoding it, overwriting any
        /// existing file. The path is listed only after the copy completes.
        /// </summary>
        public void SaveRawFile(Stream objstream, string outfile)
        {
            byte[] Buffer = new byte[2048];
            int bytesRead = 0;

            try
            {
                using (Stream bits = File.Create(outfile))
                {
                    while ((bytesRead = objstream.Read(Buffer, 0, 2048)) > 0)
                    {
                        bits.Write(Buffer, 0, bytesRead);
                    }
                }

                m_filenames.Add(outfile);
            }
            catch (Exception ie)
            {
                throw new Exception("Unable to save raw file, " + ie.ToString());
            }
        }
        public void SaveTIFFImage(Stream objstream, string outfile, EncoderValue tiffcompression)
        {
            Bitmap bmp = null;

            try
            {
                // Decoding errors are reported apart from save errors, each wrapped in a new
                // exception.
                bmp = (Bitmap)Bitmap.FromStream(objstream);
            }
            catch (Exception ie)
            {
                throw new Exception("Unable to process image format, " + ie.ToString());
            }

            try
            {
                SaveTIFF(bmp, outfile, tiffcompression);
            }
            finally
            {
                // This method decoded the bitmap, so it releases it even when saving fails. The
                // Bitmap overloads leave disposal to their caller.
                bmp.Dispose();
            }
        }

        // convert colour to bi-tonal
		
		public Bitmap ConvertToBitonal(Bitmap original)
		{
			// Reduces each pixel to one bit. The caller keeps ownership of original and must
			// dispose the returned 1bpp bitmap.
			Bitmap source = null;

			// If original bitmap is not already in 32 BPP, ARGB format, then convert

			if(original.PixelFormat!=PixelFormat.Format32bppArgb)
			{
				source=new Bitmap(original.Width,original.Height,PixelFormat.Format32bppArgb);

				source.SetResolution(original.HorizontalResolution,original.VerticalResolution);

				using(Graphics g=Graphics.FromImage(source))
				{
					g.DrawImageUnscaled(original,0,0);
				}			
			}
			else
			{
				source=original;
			}

			// Lock source bitmap in memory

			BitmapData sourceData=source.LockBits(new Rectangle(0,0,source.Width,source.Height),ImageLockMode.ReadOnly,PixelFormat.Format32bppArgb);

			// Copy image data to binary array

			int imageSize=sourceData.Stride*sourceData.Height;

			byte [] sourceBuffer=new byte[imageSize];

			Marshal.Copy(sourceData.Scan0, sourceBuffer,0,imageSize);

			// Unlock source bitmap

			source.UnlockBits(sourceData);

			// Create destination bitmap

			Bitmap destination=new Bitmap(source.Width,source.Height,PixelFormat.Format1bppIndexed);

			// Lock destination bitmap in memory

			BitmapData destinationData=destination.LockBits(new Rectangle(0,0,destination.Width,destination.Height),ImageLockMode.WriteOnly,PixelFormat.Format1bppIndexed);


			// Create destination buffer
			imageSize=destinationData.Stride*destinationData.Height;

			byte [] destinationBuffer=new byte[imageSize];

			int sourceIndex = 0;
			int destinationIndex=0;
			int pixelTotal=0;
			byte destinationValue=0;
			// Mask for the current bit. It starts at 128, so the leftmost pixel of each group of
			// eight lands in the high bit.
			int pixelValue=128;
			int height=source.Height;
			int width=source.Width;
			// A pixel's bit is set when R+G+B exceeds 500 of a possible 765. For example,
			// (200,200,200) sums to 600 and is set, while (150,150,150) sums to 450 and stays
			// clear.
			int threshold=500;

			// Iterate lines

			for(int y=0; y<height; y++)
			{
			// Rows are addressed through each buffer's own Stride, which can exceed the width
			// times the bytes per pixel because rows are padded.
			sourceIndex=y*sourceData.Stride;
			destinationIndex=y*destinationData.Stride;
			destinationValue=0;
			pixelValue=128;

			// Iterate pixels

			for(int x=0; x < width; x++)
			{
			// Compute pixel brightness (i.e. total of Red, Green, and Blue values; the bytes are
			// blue, green, red and alpha)

			pixelTotal=sourceBuffer[sourceIndex] + sourceBuffer[sourceIndex+1] + sourceBuffer[sourceIndex+2];

			if(pixelTotal > threshold)
			{
			destinationValue+=(byte) pixelValue;
			}

			// After the eighth pixel (mask 1), the byte is stored and a new byte begins.
			if(pixelValue==1)
			{
			destinationBuffer[destinationIndex]=destinationValue;
			destinationIndex++;
			destinationValue=0;
			pixelValue=128;
			}
			else
			{
			pixelValue >>= 1;
			}

			sourceIndex+=4;
			}

			// A width that is not a multiple of eight leaves a partial byte. For example, width 10
			// ends with mask 32 after the last two pixels, so that byte is stored here. When the
			// width is a multiple of eight, the mask is back at 128 and nothing more is written.
			if(pixelValue!=128)
			{
			destinationBuffer[destinationIndex]=destinationValue;
			}
			}


			// Copy binary image data to destination bitmap

			Marshal.Copy(destinationBuffer,0,destinationData.Scan0,imageSize);

			// Unlock destination bitmap

			destination.UnlockBits(destinationData);	

			// The 32bpp copy made above is released.
			if (source != original) source.Dispose();

			return destination;

		}

        public void SaveTIFFImage(Bitmap bmp, string outfile, EncoderValue tiffcompression)
        {
            SaveTIFF(bmp, outfile, tiffcompression);
        }

		public void SaveJPEGImage(Stream objstream, string outfile, int quality)
        {
            Bitmap bmp = null;

            try
            {
                bmp = (Bitmap)Bitmap.FromStream(objstream);
            }
            catch (Exception ie)
            {
                throw new Exception("Unable to process image format, " + ie.ToString());
            }

            try
            {
                SaveJPEG(bmp, outfile, quality);
            }
            finally
            {
                bmp.Dispose();
            }
        }

		/// <summary>
		/// Leaves bmp open; the caller disposes it.
		/// </summary>
		public void SaveJPEGImage(Bitmap bmp, string outfile, int quality)
		{
			SaveJPEG(bmp, outfile, quality);
		}

        /// <summary>
        /// Saves bmp with the TIFF encoder and a single Compression parameter, then lists outfile
        /// if it now exists. A missing encoder throws before anything is written.
        /// </summary>
        private void SaveTIFF(Bitmap bmp, string outfile, EncoderValue tiffcompression)
        {
            ImageCodecInfo info = GetCodecForMimeType("image/tiff");

            if (info == null)
            {
                throw new Exception("Unable to save to TIFF compression");
            }

            try
            {
                EncoderParameters parameters = new EncoderParameters(1);

                System.Drawing.Imaging.Encoder enc = System.Drawing.Imaging.Encoder.Compression;

                EncoderParameter eparam = new EncoderParameter(enc, (long)tiffcompression);

                parameters.Param[0] = eparam;

                bmp.Save(outfile, info, parameters);
            }
            catch (Exception ie)
            {
                throw new Exception("Save TIFF format failed, " + ie.ToString());
            }
			
            // A failed save has already thrown, so only a file that was actually written is
            // listed.
            if (File.Exists(outfile))
                m_filenames.Add(outfile);
        }

        private void SaveJPEG(Bitmap bmp, string outfile, int quality)
        {
            ImageCodecInfo info = GetCodecForMimeType("image/jpeg");

            if (info == null)
            {
                throw new Exception("Unable to save to specified JPEG compression");
            }

            try
            {
                EncoderParameters parameters = new EncoderParameters(1);

                System.Drawing.Imaging.Encoder enc = System.Drawing.Imaging.Encoder.Quality;

                // quality is passed through unchecked; the GDI+ JPEG encoder takes values from 0
                // to 100.
                EncoderParameter eparam = new EncoderParameter(enc, (long)quality);

                parameters.Param[0] = eparam;

                bmp.Save(outfile, info, parameters);
            }
            catch (Exception ie)
            {
                throw new Exception("Save JPEG format failed, " + ie.ToString());
            }

            if (File.Exists(outfile))
                m_filenames.Add(outfile);
        }

        /// <summary>
        /// Deletes every listed file, silently skipping any that are locked or already gone, then
        /// empties the list so ImagesCached returns false. A file that could not be deleted is
        /// still dropped from the list.
        /// </summary>
        public void Dispose()
        {
            foreach (string ss in m_filenames)
            {
                try
                {
                    File.Delete(ss);
                }
                catch
                {
                }
            }

            m_filenames.Clear();
        }

        /// <summary>
        /// Returns the first installed GDI+ encoder whose MIME type matches, ignoring case, or null
        /// when none matches.
        /// </summary>
        private ImageCodecInfo GetCodecForMimeType(string type)
        {
            ImageCodecInfo[] info = ImageCodecInfo.GetImageEncoders();

            for (int i = 0; i < info.Length; i++)
            {
                if (info[i].MimeType.ToUpper() == type.ToUpper())
                {
                    return info[i];
                }
            }

            return null;
        }
    }
}
