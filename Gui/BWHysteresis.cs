using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Gui
{
	public class BWHysteresis
	{

		public bool[] myEdges;
		public bool[] myPixels;
		public Point[/* Number of lines */][/* Points of every line */] Lines;
		private Point[/* Number of lines */][/* Points of every line */] eLines;
		private Point[] myLine;
		private int myLinePosition;
		private int myWidth;
		private int myHeight;
		private int myLastLine = -1;
		private int myMaxLineLength = 50000; // Maximum length of a line.
		private int myMaxLineNumber  = 500000; //Maximum number of lines
		/// <summary>
		/// Offsets of the eight neighbours of a pixel, paired by index with y; the pixel itself
		/// (0,0) is not among them.
		/// </summary>
		private int[] x = new int[8];
		private int[] y = new int[8];

		public BWHysteresis(Bitmap myImage)
		{
			myWidth = myImage.Width;
			myHeight = myImage.Height;
			myEdges = new bool[myWidth*myHeight];
			myPixels = new bool[myWidth*myHeight];
			myLine = new Point[myMaxLineLength];
			eLines = new Point[myMaxLineNumber][];

			x[0] = -1; y[0] = -1;
			x[1] = -1; y[1] = 0;
			x[2] = -1; y[2] = 1;
			x[3] = 0;  y[3] = -1;
			x[4] = 0;  y[4] = 1;
			x[5] = 1;  y[5] = -1;
			x[6] = 1;  y[6] = 0;
			x[7] = 1;  y[7] = 1;

			// If locking or conversion throws, the failure is passed on with the original as the
			// inner exception.
			try
			{
				BitmapData myBits = myImage.LockBits(new Rectangle(0, 0, myImage.Width, myImage.Height), ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

				short myPixelSize = 4;
				myPixels = BitmapToArray(myBits, myWidth, myHeight, myPixelSize);
				myImage.UnlockBits(myBits);
			} 
			catch (Exception e)
			{
				throw new Exception("Class BWHysteresis, Lock bitmap and convert it to an array", e);
			}

			Compute();
		}

		/// <summary>
		/// Traces the black pixels into lines: each line goes on through black 8-neighbours not
		/// yet taken and ends where none is left; a branch starts a new line.
		/// </summary>
		private void Compute()
		{
			// Pixels already taken whose neighbours may still start a branch.
			int[] myStack = new int[myWidth*myHeight];
			int myTop = 0;
			for (int i = 0; i < myWidth*myHeight; i++)
			{
				if (!myPixels[i] || myEdges[i])
					continue;
				int myNext = i;
				while (myNext >= 0)
				{
					if (myLinePosition == myMaxLineLength)
						StoreLine();
					myEdges[myNext] = true;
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
		/// The first black 8-neighbour of pixel i not yet taken, or -1.
		/// </summary>
		private int Neighbour(int i)
		{
			for (int k = 0; k < 8; k++)
			{
				int myX = i / myHeight + x[k], myY = i % myHeight + y[k], n = myX*myHeight + myY;
				if (myX >= 0 && myX < myWidth && myY >= 0 && myY < myHeight && myPixels[n] && !myEdges[n])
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


		/// <summary>
		/// The result is column-major: pixel (x, y) lands at index x*myHeight + y, because the
		/// inner loop walks down one column.
		/// </summary>
		public unsafe bool[] BitmapToArray(BitmapData myBits, int myWidth, int myHeight, short myPixelSize)
		{
			bool[] myPixels = new bool[myWidth*myHeight];

			fixed(bool* ptrBool = &myPixels[0])
			{
				bool *ptrThis = ptrBool;

				byte *ptrPixel = (byte *)myBits.Scan0;

				for(int x = 0; x < myWidth; x++)
				{
					// A pixel is set only when its weighted byte sum is under 1. For example,
					// bytes 0,0,0 give 0 (set), while 4,0,0 give 1.2 (not set).
					for(int y = 0; y < myHeight; y++)
					{
						//Gray scale image
						if (*ptrPixel * 0.3f + *(ptrPixel + 1) * 0.59f + *(ptrPixel + 2) * 0.11f < 1f) 
						{
							*ptrThis = true;
						}

						ptrThis++;
						ptrPixel += myBits.Stride;
					}

					// Moves back up the column (Stride*myHeight) and one pixel (4 bytes) right, to
					// the top of the next column.
					ptrPixel += myPixelSize - (myBits.Stride*myHeight);
				}
			}
			

			return myPixels;
		}
	}
}
