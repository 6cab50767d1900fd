using System;

namespace Edge
{
    /// <summary>
    /// NMS = Non maximum supression, cleans the gradient results and selects the most representative pixels
    /// </summary>
    /// <param name="myX">Gradient in the X direction</param>
    /// <param name="myY">Gradient in the Y direction</param>
    /// <param name="myXY">Gradient of the image as a whole</param>
    /// <param name="myWidth">Width of the image</param>
    /// <param name="myHeight">Height of the image</param>

    public class NMS
    {
        public bool[] Edges;
        private int myWidth;
        private int myHeight;
        private float[] myX;
        private float[] myY;
        private float[] myXY;

        public NMS(float[] myX, float[] myY, float[] myXY, int myWidth, int myHeight)
        {

            this.myX = myX;
            this.myY = myY;
            this.myXY = myXY;
            this.myWidth = myWidth;
            this.myHeight = myHeight;
            Edges = new bool[myWidth * myHeight];
            Compute();
        }

        /// <summary>
        /// Extracts the most representative pixels from a gradient image
        /// </summary>
        public unsafe void Compute()
        {
            fixed (float* myPointerX = &myX[0], myPointerY = &myY[0], myPointerXY = &myXY[0])
            {
                fixed (bool* myPointerE = &Edges[0])
                {
                    bool* myPointerECopy = myPointerE;
                    float* myPointerXCopy = myPointerX, myPointerYCopy = myPointerY, myPointerXYCopy = myPointerXY;
                    float l, r; //value of pixel to the left and right of current pixel
                    int myXC, myYC;

                    //specific case for row 1
                    *myPointerECopy = false;
                    myPointerECopy++; myPointerXCopy++; myPointerYCopy++; myPointerXYCopy++;
                    // Column 0 is all border: one pixel was set above, and this clears the other
                    // Height-1.
                    while (myPointerXCopy < myPointerX + myHeight)
                    {
                        *myPointerECopy = false;

                        myPointerXCopy++; myPointerYCopy++; myPointerXYCopy++;
                        myPointerECopy++;
                    }

                    for (int rows = 1; rows < myWidth - 1; rows++)
                    {
                        //First pixel for each row
                        *myPointerECopy = false;
                        myPointerXCopy++; myPointerYCopy++; myPointerXYCopy++;
                        myPointerECopy++;
                        //All pixels minus the first and last pixel per row
                        for (int pixels = 1; pixels < myHeight - 1; pixels++)
                        {
                            // A magnitude of zero cannot be a ridge; this also keeps the Sign
                            // values below from being zero.
                            if (*myPointerXYCopy == 0)
                                *myPointerECopy = false;
                            else
                            {
                                myXC = System.Math.Sign(*myPointerXCopy);
                                myYC = System.Math.Sign(*myPointerYCopy);

                                // Chooses the interpolation axis by comparing the magnitudes of the
                                // components. Taps are taken ±1 column (offset Height) and ±1 row
                                // using the gradient signs.
                                if (Math.Abs(*myPointerXCopy) >= Math.Abs(*myPointerYCopy))
                                {
                                    l = *(myPointerXYCopy - myXC * myHeight);
                                    r = *(myPointerXYCopy - myXC * myHeight - myYC);
                                    // This compares cross-multiplied slopes instead of dividing,
                                    // so it needs no division by X or Y. The first side uses <=
                                    // and the second side < so that ties resolve to exactly one
                                    // pixel.
                                    if ((l - *myPointerXYCopy) * myXC * *myPointerXCopy <= (l - r) * myYC * *myPointerYCopy)
                                    {
                                        l = *(myPointerXYCopy + myXC * myHeight);
                                        r = *(myPointerXYCopy + myXC * myHeight + myYC);
                                        if ((l - *myPointerXYCopy) * myXC * *myPointerXCopy < (l - r) * myYC * *myPointerYCopy)
                                            *myPointerECopy = true; //setting it false or true depends on the masks
                                        else
                                            *myPointerECopy = false;
                                    }
                                    else
                                        *myPointerECopy = false;
                                }
                                else
                                {
                                    l = *(myPointerXYCopy - myYC);
                                    r = *(myPointerXYCopy - myXC * myHeight - myYC);
                                    if ((l - *myPointerXYCopy) * myYC * *myPointerYCopy <= (l - r) * myXC * *myPointerXCopy)
                                    {
                                        l = *(myPointerXYCopy + myYC);
                                        r = *(myPointerXYCopy + myXC * myHeight + myYC);
                                        if ((l - *myPointerXYCopy) * myYC * *myPointerYCopy < (l - r) * myXC * *myPointerXCopy)
                                            *myPointerECopy = true;
                                        else
                                            *myPointerECopy = false;
                                    }
                                    else
                                        *myPointerECopy = false;
                                }
                            }
                            myPointerXCopy++; myPointerYCopy++; myPointerXYCopy++;
                            myPointerECopy++;
                        }
                        //Last pixel for each row
                        *myPointerECopy = false;
                        myPointerXCopy++; myPointerYCopy++; myPointerXYCopy++;
                        myPointerECopy++;
                    }
                    //last row
                    while (myPointerXCopy < myPointerX + myWidth * myHeight)
                    {
                        *myPointerECopy = false;

                        myPointerXCopy++; myPointerYCopy++; myPointerXYCopy++;
                        myPointerECopy++;
                    }
                }
            }
        }
    }
}
