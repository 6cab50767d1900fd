/*
 * Summarises a traced edge, an ordered array of points such as one entry of Hysteresis.Lines, by
 * its bounding box and its direction in degrees: Alfa for the whole line and Alfas for each point.
 * All of it is computed once in the constructor, so later changes to Points or DerivativeStep
 * change nothing.
 */
using System;
using System.Drawing;

namespace Edge
{
    /// <summary>
    /// Object that has all the behaviours of a line
    /// </summary>
    public class Line
    {
        public int Length = 0;
        public float X, Y;
        public float Alfa = 0;
        public int XMax, XMin, YMax, YMin;
        public Point[] Points;
        public float[] Alfas;
        /// <summary>
        /// Half-width of the chord used for each point's angle; lines with fewer than 2 *
        /// DerivativeStep + 1 points get one angle from their bounding box instead.
        /// </summary>
        public int DerivativeStep = 5; // variable to apply to Alfa calcultion. Helps reduce the calculations needed

        public Line(Point[] Points)
        {
            this.Points = Points;
            Alfas = new float[Points.GetLength(0)];
            Length = Points.GetLength(0);
            Compute();
        }

        /// <summary>
        /// Computes the Alfas value
        /// </summary>
        private void Compute()
        {
            X = 0; Y = 0;
            XMax = -100000; XMin = 100000; YMax = -100000; YMin = 100000;
            Length = Points.GetLength(0);

            for (int i = 0; i < Points.GetLength(0); i++)
            {
                if (Points[i].X > XMax)
                    XMax = Points[i].X;
                if (Points[i].X < XMin)
                    XMin = Points[i].X;
                if (Points[i].Y > YMax)
                    YMax = Points[i].Y;
                if (Points[i].Y < YMin)
                    YMin = Points[i].Y;
            }

            if (Length < 2 * DerivativeStep + 1)
            {
                if (XMax - XMin > 0)
                {
                    // Example: points from (0,0) to (4,2) give atan(2/4) = 26.6; x and y grow
                    // together from first to last point, so the sign check below makes it -26.6,
                    // the same sign the long branch gets by negating y.
                    Alfa = (float)(Math.Atan((float)(YMax - YMin) / (XMax - XMin)) * 180 / Math.PI);

                    if ((Points[0].X - Points[Points.GetLength(0) - 1].X) * (Points[0].Y - Points[Points.GetLength(0) - 1].Y) > 0)
                        Alfa *= -1;
                }
                else
                    Alfa = 90;
                for (int i = 0; i < Length; i++)
                {
                    Alfas[i] = Alfa;
                }
            }
            else
            {
                double VX = 0, VY = 0;
                double newAlfa = 0;

                for (int i = DerivativeStep; i < Length - DerivativeStep; i++)
                {
                    int xx = Points[i + DerivativeStep].X - Points[i - DerivativeStep].X;
                    int yy = -Points[i + DerivativeStep].Y + Points[i - DerivativeStep].Y;
                    if (xx != 0)
                        Alfas[i] = (float)(Math.Atan((double)yy / xx) * 180 / Math.PI);
                    else Alfas[i] = 90;

                    // Doubling makes opposite directions agree before averaging: chords at 89 and
                    // -89 become 178 and -178, whose mean vector points at 180, so newAlfa is 90,
                    // not the plain mean 0.
                    double alfar = 2 * Math.Atan2(yy, xx);
                    double cos = Math.Cos(alfar);
                    double sin = Math.Sin(alfar);
                    VX = VX + cos;
                    VY = VY + sin;
                }
                VX = VX / (Length - 2 * DerivativeStep); VY = VY / (Length - 2 * DerivativeStep);

                newAlfa = 0.5d * (Math.Atan2(VY, VX)) * 180 / Math.PI;

                if (newAlfa > 90)
                    newAlfa = -180;

                Alfa = (float)(newAlfa);
                // The first and last DerivativeStep points have no full chord, so they copy the
                // nearest computed angle.
                for (int i = 0; i < DerivativeStep; i++)
                {
                    Alfas[i] = Alfas[DerivativeStep];
                }
                for (int i = Points.GetLength(0) - DerivativeStep; i < Length; i++)
                {
                    Alfas[i] = Alfas[Length - DerivativeStep - 1];
                }
            }

        }
    }

}
