using System;
using System.Drawing;

namespace Edge
{
    /// <summary>
    /// Performs the Hysteresis Filter on the NMS output
    /// </summary>
    /// <param name="myGradient">Gradient vector containing the amplitude of gradient on the space</param>
    /// <param name="myNMS">NMS output</param>
    /// <param name="myWidth">Width of image</param>
    /// <param name="myHeight">Height of image</param>
    /// <param name="myLowThreshold">Low Threashold, corresponds to the NMS edge value stop condition</param>
    /// <param name="myHighThreshold">HighThreshold, corresponds to the NMS edge value start condition</param>
    public class Hysteresis
    {
        /// <summary>
        /// Edges is sized Width*Height; its contents are filled by Compute.
        /// </summary>
        public bool[] Edges;
        public Point[][] Lines;
        private Point[][] eLines;
        private int myWidth;
        private int myHeight;
        /// <summary>
        /// There is one bin per 0.01 of gradient magnitude, up to sqrt(255² + 255²) ≈ 360.62, which
        /// gives 36063 bins. This is the largest magnitude a one-sided difference of 0–255 values
        /// can reach.
        /// </summary>
        private int[] myHistogram = new int[(int)(Math.Sqrt(Math.Pow(255, 2) + Math.Pow(255, 2)) * 100) + 1];
        private float[] myGradient;
        private bool[] myNMS;
        private float myLowThresholdRatio;
        private float myHighThresholdRatio;
        private float myHighThreshold;
        private float myLowThreshold;
        private int myEdgeCount = 0;
        /// <summary>
        /// x[k], y[k] are the eight neighbour offsets, taken in pairs: (-1,-1), (-1,0), (-1,1),
        /// (0,-1), (0,1), (1,-1), (1,0), (1,1).
        /// </summary>
        private int[] x = new int[8];
        private int[] y = new int[8];
        private Point[] myLine;
        private int myLinePosition;
        private int myLastLine = -1;
        /// <summary>
        /// Fixed capacities: a single line can hold at most 50000 points, and there can be at most
        /// 500000 lines.
        /// </summary>
        private int myMaxLineLength = 50000;
        private int myMaxLineNumber = 500000;


        public Hysteresis(float[] myGradient, bool[] myNMS, int myWidth, int myHeight, float myLowThresholdRatio, float myHighThresholdRatio)
        {
            this.myGradient = myGradient;
            this.myNMS = myNMS;
            this.myWidth = myWidth;
            this.myHeight = myHeight;
            // Despite the names, these are the thresholds passed in by Canny.
            this.myLowThresholdRatio = myLowThresholdRatio;
            this.myHighThresholdRatio = myHighThresholdRatio;
            Edges = new bool[myWidth * myHeight];
            myLine = new Point[myMaxLineLength];
            eLines = new Point[myMaxLineNumber][];

            x[0] = -1; x[1] = -1; x[2] = -1; x[3] = 0;
            x[4] = 0; x[5] = 1; x[6] = 1; x[7] = 1;
            y[0] = -1; y[1] = 0; y[2] = 1; y[3] = -1;
            y[4] = 1; y[5] = -1; y[6] = 0; y[7] = 1;
            Compute();
        }

        /// <summary>
        /// Reads both thresholds off the histogram of the NMS pixels, then traces every NMS pixel
        /// at least myHighThreshold into lines that go on through NMS pixels at least
        /// myLowThreshold. A line ends where no such neighbour is left; a branch starts a new line.
        /// </summary>
        private void Compute()
        {
            for (int i = 0; i < myWidth * myHeight; i++)
            {
                if (myNMS[i])
                {
                    myHistogram[(int)(myGradient[i] * 100)]++;
                    myEdgeCount++;
                }
            }
            myHighThreshold = Threshold(myHighThresholdRatio);
            myLowThreshold = Threshold(myLowThresholdRatio);

            // Pixels already taken whose neighbours may still start a branch.
            int[] myStack = new int[myWidth * myHeight];
            int myTop = 0;
            for (int i = 0; i < myWidth * myHeight; i++)
            {
                if (!myNMS[i] || Edges[i] || myGradient[i] < myHighThreshold)
                    continue;
                int myNext = i;
                while (myNext >= 0)
                {
                    if (myLinePosition == myMaxLineLength)
                        StoreLine();
                    Edges[myNext] = true;
                    myLine[myLinePosition++] = new Point(myNext / myHeight, myNext % myHeight);
                    myStack[myTop++] = myNext;
                    myNext = Neighbour(myNext);
                    if (myNext < 0)
                    {
                        StoreLine();
                        while (myTop > 0 && (myNext = Neighbour(myStack[myTop - 1])) < 0)
                            myTop--;
                    }
                }
            }
            Lines = new Point[myLastLine + 1][];
            Array.Copy(eLines, Lines, myLastLine + 1);
        }

        /// <summary>
        /// The magnitude below which the fraction myRatio of the NMS pixels lie: the start of the
        /// 0.01 bin in which their count reaches it, so pixels of that bin are at least it. Bin 0
        /// holds only the rounding noise of flat areas, so the threshold is at least 0.01.
        /// </summary>
        private float Threshold(float myRatio)
        {
            int mySum = 0, myBin = 0;
            for (; myBin < myHistogram.Length - 1; myBin++)
            {
                mySum += myHistogram[myBin];
                if (mySum >= myRatio * myEdgeCount)
                    break;
            }
            return Math.Max(myBin, 1) / 100f;
        }

        /// <summary>
        /// The first 8-neighbour of pixel i that may continue a line, or -1.
        /// </summary>
        private int Neighbour(int i)
        {
            for (int k = 0; k < 8; k++)
            {
                int myX = i / myHeight + x[k], myY = i % myHeight + y[k], n = myX * myHeight + myY;
                if (myX >= 0 && myX < myWidth && myY >= 0 && myY < myHeight && myNMS[n] && !Edges[n] && myGradient[n] >= myLowThreshold)
                    return n;
            }
            return -1;
        }

        private void StoreLine()
        {
            if (myLastLine < myMaxLineNumber - 1)
            {
                eLines[++myLastLine] = new Point[myLinePosition];
                Array.Copy(myLine, eLines[myLastLine], myLinePosition);
            }
            myLinePosition = 0;
        }
    }
}
