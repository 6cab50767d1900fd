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
    public partial class Hysteresis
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
    }
}
