using System;
using System.Drawing.Imaging;
using System.Drawing;

namespace Edge
{
    /// <summary>
    /// Runs the whole pipeline from the constructor, so Lines and Gradient are filled as soon as an
    /// instance exists. The bitmap stays locked until the last stage finishes.
    /// </summary>
    public class Canny
    {
        private float LowThreshold;
        private float HighThreshold;
        private float mySigma;
        private Bitmap myImage;
        public Point[][] Lines;
        public float[] Gradient;

        /// <summary>
        /// Initializes the Canny Edge Detector
        /// </summary>
        /// <param name="myImage">Color image to extract the edges</param>
        /// <param name="mySigma">Blur factor, increasing it exponentialy reduces the pixel space per event</param>
        /// <param name="LowThreshold">Low Threashold, corresponds to the NMS edge value stop condition</param>
        /// <param name="HighThreshold">HighThreshold, corresponds to the NMS edge value start condition</param>
        public Canny(Bitmap myImage, float mySigma, float LowThreshold, float HighThreshold)
        {
            this.myImage = myImage;
            this.LowThreshold = LowThreshold;
            this.HighThreshold = HighThreshold;
            this.mySigma = mySigma;
            // Compute also assigns Lines itself; this second assignment stores the same array.
            Lines = Compute();
        }

        /// <summary>
        /// Computes the gradient value for all points
        /// </summary>
        /// <param name="myLines">Vector of vectors containing lines</param>
        /// <param name="myGradient">Vector containing all pixel's gradient</param>
        /// <returns></returns>
        public double[][] LineGradients(Point[][] myLines, float[] myGradient)
        {
            // The result is jagged and mirrors myLines, one gradient value per point, so an empty
            // line gives an empty inner array.
            double[][] g = new double[myLines.GetLength(0)][];
            for (int k = 0; k < myLines.GetLength(0); k++)
            {
                g[k] = new double[myLines[k].GetLength(0)];
                for (int i = 0; i < myLines[k].GetLength(0); i++)
                {
                    // Buffers are column-major: index = X * Height + Y. For example, in an image
                    // 100 pixels high, point (3, 7) reads element 307. Swapping X and Y here would
                    // read the wrong pixel.
                    g[k][i] = myGradient[myLines[k][i].X * myImage.Height + myLines[k][i].Y];
                }
            }
            return g;
        }

        // Detect the edges using Canny Filter
        /// <summary>
        /// Main body that detects the edges
        /// </summary>
        /// <returns>Array of all edges</returns>
        public Point[][] Compute()
        {
            BitmapData myBits;
            float[] myBuffer;
            try
            {
                // 32bppPArgb fixes the layout at 4 bytes per pixel whatever the source format is,
                // which is why myPixelSize is hard-coded to 4 below.
                myBits = myImage.LockBits(new Rectangle(0, 0, myImage.Width, myImage.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppPArgb);
                short myPixelSize = 4;
                //Convert the image to a buffer of values
                myBuffer = BitmapToArray(myBits, myImage.Width, myImage.Height, myPixelSize);
            }
            catch (Exception e)
            {
                // Each stage wraps its failure with the stage name and keeps the original as the
                // inner exception. The later stages unlock the bitmap before they rethrow.
                throw new Exception("Class Canny, Method Compute, Lock bitmap and convert it to an array", e);
            }

            //Blur the image
            Gaussian myBlur;
            try
            {
                myBlur = new Gaussian(myBuffer, myImage.Width, myImage.Height, mySigma);
            }
            catch(Exception e)
            {
                myImage.UnlockBits(myBits);
                throw new Exception("Class Canny, Method Compute, Call Gaussian", e);
            }

            //Compute the partial derivatives
            Gradient myGradient;
            try
            {
                // The gradient works on the blurred pixels, not on the grey buffer, so noise is
                // smoothed before the derivatives are taken.
                myGradient = new Gradient(myBlur.Pixels, myImage.Width, myImage.Height);
            }
            catch (Exception e)
            {
                myImage.UnlockBits(myBits);
                throw new Exception("Class Canny, Method Compute, Call Gradient", e);
            }

            //Perform Non Maximum Suppressed
            NMS myNMS;
            try
            {
                // XY is the magnitude that NMS compares against its neighbours along the direction
                // given by X and Y.
                myNMS = new NMS(myGradient.X, myGradient.Y, myGradient.XY, myImage.Width, myImage.Height);
            }
            catch (Exception e)
            {
                myImage.UnlockBits(myBits);
                throw new Exception("Class Canny, Method Compute, Call NMS", e);
            }

            //Perform the Hysteresis Filter
            Hysteresis myHysteresis;
            try
            {
                // Hysteresis thresholds the raw magnitude, but only at the pixels that NMS kept.
                myHysteresis = new Hysteresis(myGradient.XY, myNMS.Edges, myImage.Width, myImage.Height, LowThreshold, HighThreshold);
            }
            catch (Exception e)
            {
                myImage.UnlockBits(myBits);
                throw new Exception("Class Canny, Method Compute, Call Hysteresis", e);
            }

            //Unlock the bitmap
            try
            {
                // Unlocking happens only after every stage has run, because nothing later reads
                // myBits.
                myImage.UnlockBits(myBits);
                Gradient = myGradient.XY;
                Lines = myHysteresis.Lines;
            }
            catch (Exception e)
            {
                throw new Exception("Class Canny, Method Compute, Unlock the bitmap", e);
            }

            return myHysteresis.Lines;

        }
        /// <summary>
        /// Converts a bitmap to an array of pixels. Does not support RGB, only 32, 24 and 8 bits per pixel (BytePerPixel depends on the Image component)
        /// </summary>
        /// <param name="myBits">BitmapData value, already locked</param>
        /// <param name="myWidth">Width of the Bitmap</param>
        /// <param name="myHeight">Height of the Bitmap</param>
        /// <param name="myPixelSize">Number of bytes per pixel in the original filter (4 means the filter is 32-bit per pixel)</param>
        /// <returns></returns>
        public unsafe float[] BitmapToArray(BitmapData myBits, int myWidth, int myHeight, short myPixelSize)
        {
            float[] myBuffer = new float[myWidth * myHeight];

            // Stepping goes down a column first, then moves to the next column, so the output
            // order is column-major to match every later stage.
            byte* original = (byte*)myBits.Scan0;
            fixed (float* fixedBuffer = &myBuffer[0])
            {
                float* buffer = fixedBuffer;

                for (int j = 0; j < myWidth; j++)
                {
                    for (int i = 0; i < myHeight; i++)
                    {
                        *buffer = *(original) * .11F + *((original) + 1) * .59F + *((original) + 2) * .3F;

                        buffer++;
                        // Adding Stride moves one scanline down, to the same column in the next
                        // row.
                        original = original + myBits.Stride;
                    }
                    // Goes back up Height rows and then forward one pixel. For example, with
                    // Stride 400 and Height 10 this adds 4 - 4000, landing at the top of the next
                    // column.
                    original = original + (myPixelSize - myBits.Stride * myHeight);
                }
            }
            return myBuffer;
        }
    }
}
