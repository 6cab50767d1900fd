/*
 * Takes differences of a column-major grayscale buffer (index = x * height + y). X is the next
 * column minus the previous one, Y is the next pixel of the same column minus the previous one,
 * and XY is sqrt(X² + Y²); neither difference is halved. On the image border the missing neighbour
 * is replaced by the pixel itself, which gives a one-sided difference. One walk in memory order
 * fills all three arrays, with separate blocks for the first, interior and last column and for
 * each column's first, middle and last pixel.
 */
using System;

namespace Edge
{
    /// <summary>
    /// Computes the gradient related to the input image
    /// </summary>
    public class Gradient
    {
        private int myWidth;
        private int myHeight;
        private float[] myPixels;
        /// <summary>
        /// Each array has the input's layout and length; Canny passes all three to NMS and keeps XY
        /// as its Gradient.
        /// </summary>
        public float[] X, Y, XY;

        public Gradient(float[] myPixels, int myWidth, int myHeight)
        {
            this.myPixels = myPixels;
            this.myWidth = myWidth;
            this.myHeight = myHeight;
            Compute();
        }
        private unsafe void Compute()
        {
            X = new float[myWidth * myHeight];
            Y = new float[myWidth * myHeight];
            XY = new float[myWidth * myHeight];
            // Besides needing non-empty arrays for fixed, the border blocks assume width and
            // height of at least 2, so that each column has a distinct first and last pixel.
            fixed (float* myPointerX = &X[0], myPointerY = &Y[0], myPointerXY = &XY[0])
            {
                fixed (float* myPointerPixels = &myPixels[0])
                {
                    // In this buffer a "row" in the comments below is one image column: myHeight
                    // consecutive values with x fixed. An offset of ±myHeight reaches the
                    // neighbouring column and ±1 reaches the pixel above or below.
                    float* myPointerPixelsCopy = myPointerPixels;
                    float* myPointerXCopy = myPointerX, myPointerYCopy = myPointerY, myPointerXYCopy = myPointerXY;

                    //specific case for row 1 x,y
                    *myPointerXCopy = *(myPointerPixelsCopy + myHeight) - *myPointerPixelsCopy;
                    *myPointerYCopy = *(myPointerPixelsCopy + 1) - *(myPointerPixelsCopy);
                    *myPointerXYCopy = (float)Math.Sqrt(*myPointerXCopy * *myPointerXCopy + *myPointerYCopy * *myPointerYCopy);
                    // The loop below stops one short of the column end, so it covers y =
                    // 1..height-2 and leaves the last pixel to a block with a backward Y
                    // difference.
                    myPointerPixelsCopy++; myPointerXCopy++; myPointerYCopy++; myPointerXYCopy++;
                    //Get remaining pixels for row 1
                    while (myPointerXCopy < myPointerX + myHeight - 1)
                    {
                        *myPointerXCopy = *(myPointerPixelsCopy + myHeight) - *myPointerPixelsCopy;
                        *myPointerYCopy = *(myPointerPixelsCopy + 1) - *(myPointerPixelsCopy - 1);
                        *myPointerXYCopy = (float)Math.Sqrt(*myPointerXCopy * *myPointerXCopy + *myPointerYCopy * *myPointerYCopy);

                        myPointerXCopy++; myPointerYCopy++; myPointerXYCopy++;
                        myPointerPixelsCopy++;
                    }
                    //Last pixel for row 1
                    *myPointerXCopy = *(myPointerPixelsCopy + myHeight) - *myPointerPixelsCopy;
                    *myPointerYCopy = *(myPointerPixelsCopy) - (*(myPointerPixelsCopy - 1));
                    *myPointerXYCopy = (float)Math.Sqrt(*myPointerXCopy * *myPointerXCopy + *myPointerYCopy * *myPointerYCopy);
                    // The pointers now sit on column 1, pixel 0; each pass of the loop below
                    // handles one whole interior column.
                    myPointerPixelsCopy++; myPointerXCopy++; myPointerYCopy++; myPointerXYCopy++;
                    //Remaining rows
                    for (int i = 1; i < myWidth - 1; i++)
                    {
                        //first pixel
                        *myPointerXCopy = (*(myPointerPixelsCopy + myHeight) - *(myPointerPixelsCopy - myHeight));
                        *myPointerYCopy = *(myPointerPixelsCopy + 1) - *(myPointerPixelsCopy);
                        *myPointerXYCopy = (float)Math.Sqrt(*myPointerXCopy * *myPointerXCopy + *myPointerYCopy * *myPointerYCopy);

                        myPointerXCopy++; myPointerYCopy++; myPointerXYCopy++;
                        myPointerPixelsCopy++;

                        //compute for all pixels in one row
                        for (int j = 1; j < myHeight - 1; j++)
                        {
                            *myPointerXCopy = (*(myPointerPixelsCopy + myHeight) - *(myPointerPixelsCopy - myHeight));
                            *myPointerYCopy = *(myPointerPixelsCopy + 1) - *(myPointerPixelsCopy - 1);
                            *myPointerXYCopy = (float)Math.Sqrt((*myPointerXCopy * *myPointerXCopy + *myPointerYCopy * *myPointerYCopy));
                            myPointerXCopy++; myPointerYCopy++; myPointerXYCopy++;

                            myPointerPixelsCopy++;
                        }
                        //last pixel in row
                        *myPointerXCopy = (*(myPointerPixelsCopy + myHeight) - *(myPointerPixelsCopy - myHeight));
                        *myPointerYCopy = (*(myPointerPixelsCopy) - *(myPointerPixelsCopy - 1));
                        *myPointerXYCopy = (float)Math.Sqrt(*myPointerXCopy * *myPointerXCopy + *myPointerYCopy * *myPointerYCopy);
                        myPointerXCopy++; myPointerYCopy++; myPointerXYCopy++;

                        // After this loop the pointers sit on the last column's first pixel, where
                        // X becomes the pixel minus the previous column because no next column
                        // exists.
                        myPointerPixelsCopy++;
                    }
                    //last row minus one (first pixel)
                    *myPointerXCopy = (*(myPointerPixelsCopy) - *(myPointerPixelsCopy - myHeight));
                    *myPointerYCopy = *(myPointerPixelsCopy + 1) - *myPointerPixelsCopy;
                    *myPointerXYCopy = (float)Math.Sqrt(*myPointerXCopy * *myPointerXCopy + *myPointerYCopy * *myPointerYCopy);
                    myPointerXCopy++; myPointerYCopy++; myPointerXYCopy++;

                    myPointerPixelsCopy++;
                    //pixels for last row minus one
                    while (myPointerXCopy < myPointerX + myWidth * myHeight - 1)
                    {
                        *myPointerXCopy = (*(myPointerPixelsCopy) - *(myPointerPixelsCopy - myHeight));
                        *myPointerYCopy = *(myPointerPixelsCopy + 1) - *(myPointerPixelsCopy - 1);
                        *myPointerXYCopy = (float)Math.Sqrt(*myPointerXCopy * *myPointerXCopy + *myPointerYCopy * *myPointerYCopy);

                        // The loop ends one element before the end of the buffer, leaving the very
                        // last pixel, whose X and Y are both backward differences.
                        myPointerXCopy++; myPointerYCopy++; myPointerXYCopy++;
                        myPointerPixelsCopy++;
                    }
                    //last pixel
                    *myPointerXCopy = (*(myPointerPixelsCopy) - *(myPointerPixelsCopy - myHeight));
                    *myPointerYCopy = (*(myPointerPixelsCopy) - *(myPointerPixelsCopy - 1));
                    *myPointerXYCopy = (float)Math.Sqrt(*myPointerXCopy * *myPointerXCopy + *myPointerYCopy * *myPointerYCopy);

                }
            }
        }
    }
}
