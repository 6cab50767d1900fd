/*
 * Blurs a column-major grayscale buffer (index = x * height + y, the layout Canny.BitmapToArray
 * writes) with a separable Gaussian. The constructor builds the taps from sigma first and only
 * then runs Compute. Compute runs one pass across columns into a scratch array and one pass along
 * each column into Pixels. The passes drop taps that fall outside the image, so border pixels
 * average fewer neighbours and a flat image stays flat at its edges. The input array is only read,
 * and Pixels is a new array of the same length.
 */
namespace Edge
{
    /// <summary>
    /// Creates a blurred image. Instantiate, and acess the Pixels variable for the blurred image
    /// </summary>
    public class Gaussian
    {
        private int myWidth;
        private int myHeight;
        private float[] myPixels;
        private float mySigma;
        /// <summary>
        /// Holds 2 * myKernelCenter + 1 weights, and entry myKernelCenter is offset 0, so offset k
        /// is read at myKernelCenter + k in both passes.
        /// </summary>
        private float[] myKernel;
        private int myKernelCenter;
        public float[] Pixels;
      
        public Gaussian(float[] myPixels, int myWidth, int myHeight, float mySigma)
        {
            this.myWidth = myWidth;
            this.myHeight = myHeight;
            this.myPixels = myPixels;
            this.mySigma = mySigma;
            GaussianKernel();
            Compute();
        }
        /// <summary>
        /// Samples exp(-k²/2σ²) for k = -myKernelCenter..myKernelCenter, about three sigma each
        /// side and at least one tap. Compute divides by the sum of the taps it uses.
        /// </summary>
        private void GaussianKernel()
        {
            // Example: sigma 1.2 gives ceil(3.6) = 4 and a kernel of 9 taps, while sigma 0.1 still
            // gets one tap on each side.
            myKernelCenter = System.Math.Max(1, (int)System.Math.Ceiling(3 * mySigma));
            myKernel = new float[2 * myKernelCenter + 1];
            for (int k = -myKernelCenter; k <= myKernelCenter; k++)
            {
                myKernel[myKernelCenter + k] = (float)System.Math.Exp(-k * k / (2 * mySigma * mySigma));
            }
        }
        private unsafe void Compute()
        {
            // aux carries the across-columns result into the along-column pass; fixed takes the
            // address of element 0, so none of these arrays may be empty.
            float[] aux = new float[myWidth * myHeight];
            Pixels = new float[myWidth * myHeight];
            fixed (float* myPointerMyPixels = &myPixels[0], myPointerPixels = &Pixels[0], myPointerAux = &aux[0], myPointerKernel = &myKernel[0])
            {
                float* myPointerKernelCopy = myPointerKernel;
                float* PointerMyPixelsCopy = myPointerMyPixels;
                float* PointerAuxCopy = myPointerAux;
                float* PointerPixelCopy;
                float vSum, iSum;
                int k;
                while (PointerMyPixelsCopy < myPointerMyPixels + myWidth * myHeight)
                {
                    vSum = 0; iSum = 0;
                    for (k = -myKernelCenter; k <= myKernelCenter; ++k)
                    {
                        // Stepping k * myHeight moves k whole columns within the same row, so the
                        // array bounds test below is exactly the test that column x + k exists.
                        PointerPixelCopy = PointerMyPixelsCopy + (k * myHeight);
                        myPointerKernelCopy = myPointerKernel + myKernelCenter + k; // Move the pointers (much better performance)

                        if (PointerPixelCopy >= myPointerMyPixels && PointerPixelCopy < myPointerMyPixels + myHeight * myWidth)
                        {
                            vSum += *PointerPixelCopy * (*myPointerKernelCopy);
                            iSum += *myPointerKernelCopy;
                        }
                    }
                    if (iSum == 0)
                        *PointerAuxCopy = 0;
                    else
                        *PointerAuxCopy = vSum / iSum; //Normalize the data
                    PointerMyPixelsCopy++;
                    PointerAuxCopy++;
                }

                float* PointerVAuxUpperPixelsCopy = myPointerPixels;
                // UpperPixelsCount is the pixel's y and LowerPixelsCount is height - 1 - y; both
                // move with the pointer and wrap at each column's end. Example: with height 4 and
                // centre 3, y = 0 keeps taps 0..3 and y = 3 keeps taps -3..0, so no tap reaches
                // into a neighbouring column.
                int UpperPixelsCount = 0;
                int LowerPixelsCount = myHeight - 1;
                PointerAuxCopy = myPointerAux;
                for (; PointerAuxCopy < myPointerAux + myWidth * myHeight; PointerAuxCopy++)
                {
                    vSum = 0; iSum = 0;

                    for (int i = -myKernelCenter; i <= myKernelCenter; i++)
                    {
                        if ((-1) * i <= UpperPixelsCount && i <= LowerPixelsCount)
                        {
                            PointerPixelCopy = PointerAuxCopy + i;
                            myPointerKernelCopy = myPointerKernel + myKernelCenter + i;

                            if (PointerPixelCopy >= myPointerAux && PointerPixelCopy < myPointerAux + myHeight * myWidth)
                            {
                                vSum += *PointerPixelCopy * (*myPointerKernelCopy);
                                iSum += *myPointerKernelCopy;
                            }
                        }
                    }
                    if (iSum == 0)
                        *PointerVAuxUpperPixelsCopy = 0;
                    else
                        *PointerVAuxUpperPixelsCopy = vSum / iSum;

                    UpperPixelsCount++;
                    LowerPixelsCount--;
                    if (UpperPixelsCount == myHeight) UpperPixelsCount = 0;
                    if (LowerPixelsCount == -1) LowerPixelsCount = myHeight - 1;

                    PointerVAuxUpperPixelsCopy++;
                }
            }
        }
    }
}
