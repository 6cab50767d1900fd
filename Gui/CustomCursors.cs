/*
 * Draws each cursor picture with GDI+ into a fresh in-memory bitmap and turns it into a Windows
 * Forms cursor through the bitmap's icon handle. All the work happens in the constructor: a pencil
 * outline on a 64x64 bitmap, a plus and a minus magnifier on 32x32 bitmaps, then a loop of 100
 * white circles whose bitmaps grow in steps of 16 pixels. Each eraser bitmap is passed to
 * AssignEraser, which picks the field for its diameter. The bitmap, Graphics, pens and brush are
 * disposed once their cursors hold their own handles, and callers only read the public fields
 * after construction.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Gui
{
	/// <summary>
	/// Builds every cursor once, in the constructor. Callers pick an eraser by its diameter through
	/// the EraserN fields.
	/// </summary>
	public class CustomCursors
	{
		/// <summary>
		/// Built once in the constructor with black one-pixel lines; the rest of each bitmap keeps
		/// the pixels a new Bitmap starts with.
		/// </summary>
		public Cursor Pencil;
		public Cursor ZoomIn;
		public Cursor ZoomOut;
		/// <summary>
		/// EraserN shows a white circle N pixels across with a black outline, for N from 1 to 100.
		/// </summary>
		public Cursor Eraser1;
		/// <summary>
		/// Each field stays null until the constructor's loop reaches its diameter, and all of them
		/// are set once the constructor returns.
		/// </summary>
		public Cursor Eraser2;
		public Cursor Eraser3;
		public Cursor Eraser4;
		public Cursor Eraser5;
		public Cursor Eraser6;
		public Cursor Eraser7;
		public Cursor Eraser8;
		public Cursor Eraser9;
		public Cursor Eraser10;
		public Cursor Eraser11;
		public Cursor Eraser12;
		public Cursor Eraser13;
		public Cursor Eraser14;
		public Cursor Eraser15;
		public Cursor Eraser16;
		public Cursor Eraser17;
		public Cursor Eraser18;
		public Cursor Eraser19;
		public Cursor Eraser20;
		public Cursor Eraser21;
		public Cursor Eraser22;
		public Cursor Eraser23;
		public Cursor Eraser24;
		public Cursor Eraser25;
		public Cursor Eraser26;
		public Cursor Eraser27;
		public Cursor Eraser28;
		public Cursor Eraser29;
		public Cursor Eraser30;
		public Cursor Eraser31;
		public Cursor Eraser32;
		public Cursor Eraser33;
		public Cursor Eraser34;
		public Cursor Eraser35;
		public Cursor Eraser36;
		public Cursor Eraser37;
		public Cursor Eraser38;
		public Cursor Eraser39;
		public Cursor Eraser40;
		public Cursor Eraser41;
		public Cursor Eraser42;
		public Cursor Eraser43;
		public Cursor Eraser44;
		public Cursor Eraser45;
		public Cursor Eraser46;
		public Cursor Eraser47;
		public Cursor Eraser48;
		public Cursor Eraser49;
		public Cursor Eraser50;
		public Cursor Eraser51;
		public Cursor Eraser52;
		public Cursor Eraser53;
		public Cursor Eraser54;
		public Cursor Eraser55;
		public Cursor Eraser56;
		public Cursor Eraser57;
		public Cursor Eraser58;
		public Cursor Eraser59;
		public Cursor Eraser60;
		public Cursor Eraser61;
		public Cursor Eraser62;
		public Cursor Eraser63;
		public Cursor Eraser64;
		public Cursor Eraser65;
		public Cursor Eraser66;
		public Cursor Eraser67;
		public Cursor Eraser68;
		public Cursor Eraser69;
		public Cursor Eraser70;
		public Cursor Eraser71;
		public Cursor Eraser72;
		public Cursor Eraser73;
		public Cursor Eraser74;
		public Cursor Eraser75;
		public Cursor Eraser76;
		public Cursor Eraser77;
		public Cursor Eraser78;
		public Cursor Eraser79;
		public Cursor Eraser80;
		public Cursor Eraser81;
		public Cursor Eraser82;
		public Cursor Eraser83;
		public Cursor Eraser84;
		public Cursor Eraser85;
		public Cursor Eraser86;
		public Cursor Eraser87;
		public Cursor Eraser88;
		public Cursor Eraser89;
		public Cursor Eraser90;
		public Cursor Eraser91;
		public Cursor Eraser92;
		public Cursor Eraser93;
		public Cursor Eraser94;
		public Cursor Eraser95;
		public Cursor Eraser96;
		public Cursor Eraser97;
		public Cursor Eraser98;
		public Cursor Eraser99;
		/// <summary>
		/// The largest eraser, drawn in a 112x112 bitmap.
		/// </summary>
		public Cursor Eraser100;
		/// <summary>
		/// Bounds the constructor loop and matches the last field, Eraser100; changing one alone
		/// puts them out of step.
		/// </summary>
		public int maxEraserWidth = 100;

		/// <summary>
		/// Each cursor is drawn in its own block that creates and then releases its bitmap,
		/// Graphics and pen, reusing the same local variables; no block reads another's result, so
		/// their order does not matter.
		/// </summary>
		public CustomCursors()
		{
			//Cursors
			Bitmap myImage = new Bitmap(64, 64);
			// Graphics.FromImage draws straight into myImage, so everything drawn before GetHicon
			// ends up in the cursor.
			Graphics g = Graphics.FromImage(myImage);
			// A pen made from a colour alone is one pixel wide, which gives the thin outlines of
			// every cursor here.
			Pen myPen = new Pen(Color.Black);

			//Pencil cursor
			GraphicsPath p = new GraphicsPath();
			// The outline starts and ends at (32,32), the middle of the 64x64 bitmap, so the
			// pencil point sits at the centre.
			p.AddLine(32, 32, 38, 19);
			// Each AddLine continues the same figure, tracing the pencil's two long sides from
			// (32,32) out to the blunt end at the top right and back.
			p.AddLine(38, 19, 57, 0);
			p.AddLine(57, 0, 59, 0);
			p.AddLine(59, 0, 64, 5);
			p.AddLine(64, 5, 44, 25);
			p.AddLine(44, 25, 32, 32);
			// DrawPath strokes the outline only, so the inside of the pencil is left unpainted.
			g.DrawPath(myPen, p);
			// GetHicon makes a separate icon handle, so drawing into the next bitmap does not
			// alter this cursor.
			Pencil = new Cursor(myImage.GetHicon());
			// Disposing myImage has to wait until after the GetHicon call above; the path,
			// Graphics and pen are no longer needed either.
			p.Dispose(); g.Dispose(); myImage.Dispose(); myPen.Dispose();

			//Zoom cursor
			myImage = new Bitmap(32, 32);
			g = Graphics.FromImage(myImage);
			myPen = new Pen(Color.Black);
			// The plus sign spans 10 to 22 on both axes and crosses at (16,16), the centre of the
			// circle drawn below.
			g.DrawLine(myPen, 10, 16, 22, 16);
			g.DrawLine(myPen, 16, 10, 16, 22);
			// The handle runs from (22,22), about 8.5 pixels from the centre and so just outside
			// the circle's radius of 8, to the bottom-right corner.
			g.DrawLine(myPen, 22, 22, 32, 32);
			// The bounding box from 8 to 24 gives a circle of diameter 16 centred at (16,16).
			g.DrawEllipse(myPen, 8, 8, 16, 16);
			ZoomIn = new Cursor(myImage.GetHicon());
			// The pen is disposed here and a fresh one is made for ZoomOut.
			g.Dispose(); myImage.Dispose(); myPen.Dispose();

			// Same magnifier without the vertical bar, which leaves a minus sign.
			myImage = new Bitmap(32, 32);
			// ZoomOut repeats the sizes and coordinates of the ZoomIn block, so both cursors line
			// up.
			g = Graphics.FromImage(myImage);
			myPen = new Pen(Color.Black);
			g.DrawLine(myPen, 10, 16, 22, 16);
			g.DrawLine(myPen, 22, 22, 32, 32);
			g.DrawEllipse(myPen, 8, 8, 16, 16);
			ZoomOut = new Cursor(myImage.GetHicon());
			// The pen stays alive past this block and is disposed only when the eraser pen
			// replaces it.
			g.Dispose(); myImage.Dispose();

			//Erasers
			myPen.Dispose();
			// One pen and one white brush are shared by all 100 eraser drawings, which only read
			// them.
			myPen = new Pen(Color.Black);
			Brush myBrush = new SolidBrush(Color.White);

			// Starting at 1 lets the loop counter equal both the drawn diameter and the field
			// number AssignEraser picks.
			for(int i = 1; i<=maxEraserWidth; i++)
			{
				// Rounds the diameter plus a 10-pixel margin up to a multiple of 16, so the circle
				// and its outline stay inside the bitmap. For example, i=1 and i=6 give 16, i=7
				// gives 32 and i=100 gives 112.
				int myBitmapSize = (int) Math.Ceiling((double)(i+10)/16)*16;
				// Every diameter gets its own bitmap, so each cursor holds only its own circle.
				myImage = new Bitmap(myBitmapSize, myBitmapSize);
				// A new Graphics is needed for each bitmap, since a Graphics is bound to the image
				// it was made from.
				g = Graphics.FromImage(myImage);

				// Centres the circle using integer halves; for i=5 in a 16-pixel bitmap the box
				// starts at 8-2=6. The fill comes before the outline so the outline stays on top.
				g.FillEllipse(myBrush, myBitmapSize/2 - i/2, myBitmapSize/2 - i/2, i, i);
				// For i=100 in a 112-pixel bitmap the box runs from 56-50=6 to 106, leaving 6
				// pixels on each side.
				g.DrawEllipse(myPen, myBitmapSize/2 - i/2, myBitmapSize/2 - i/2, i, i);
				// The Graphics is released before the bitmap, and the bitmap is disposed only
				// after its icon handle has been taken.
				g.Dispose();

				// AssignEraser takes the icon handle from the bitmap, so the bitmap must still be
				// alive for this call.
				AssignEraser(i, myImage);
				myImage.Dispose();

			}
			// Released once, after the loop, since every iteration drew with the same pen and
			// brush.
			myPen.Dispose();
			myBrush.Dispose();
		}

		/// <summary>
		/// Stores the cursor for diameter i in the matching EraserN field. An i outside 1..100
		/// matches no case, so nothing is assigned.
		/// </summary>
		private void AssignEraser(int i, Bitmap bmp)
		{
			// Each case calls GetHicon once and wraps the new handle in a Cursor stored in the
			// field with the same number.
			switch(i)
			{
				case 1 : Eraser1 = new Cursor(bmp.GetHicon());break;
				case 2 : Eraser2 = new Cursor(bmp.GetHicon());break;
				case 3 : Eraser3 = new Cursor(bmp.GetHicon());break;
				case 4 : Eraser4 = new Cursor(bmp.GetHicon());break;
				case 5 : Eraser5 = new Cursor(bmp.GetHicon());break;
				case 6 : Eraser6 = new Cursor(bmp.GetHicon());break;
				case 7 : Eraser7 = new Cursor(bmp.GetHicon());break;
				case 8 : Eraser8 = new Cursor(bmp.GetHicon());break;
				case 9 : Eraser9 = new Cursor(bmp.GetHicon());break;
				case 10 : Eraser10 = new Cursor(bmp.GetHicon());break;
				case 11 : Eraser11 = new Cursor(bmp.GetHicon());break;
				case 12 : Eraser12 = new Cursor(bmp.GetHicon());break;
				case 13 : Eraser13 = new Cursor(bmp.GetHicon());break;
				case 14 : Eraser14 = new Cursor(bmp.GetHicon());break;
				case 15 : Eraser15 = new Cursor(bmp.GetHicon());break;
				case 16 : Eraser16 = new Cursor(bmp.GetHicon());break;
				case 17 : Eraser17 = new Cursor(bmp.GetHicon());break;
				case 18 : Eraser18 = new Cursor(bmp.GetHicon());break;
				case 19 : Eraser19 = new Cursor(bmp.GetHicon());break;
				case 20 : Eraser20 = new Cursor(bmp.GetHicon());break;
				case 21 : Eraser21 = new Cursor(bmp.GetHicon());break;
				case 22 : Eraser22 = new Cursor(bmp.GetHicon());break;
				case 23 : Eraser23 = new Cursor(bmp.GetHicon());break;
				case 24 : Eraser24 = new Cursor(bmp.GetHicon());break;
				case 25 : Eraser25 = new Cursor(bmp.GetHicon());break;
				case 26 : Eraser26 = new Cursor(bmp.GetHicon());break;
				case 27 : Eraser27 = new Cursor(bmp.GetHicon());break;
				case 28 : Eraser28 = new Cursor(bmp.GetHicon());break;
				case 29 : Eraser29 = new Cursor(bmp.GetHicon());break;
				case 30 : Eraser30 = new Cursor(bmp.GetHicon());break;
				case 31 : Eraser31 = new Cursor(bmp.GetHicon());break;
				case 32 : Eraser32 = new Cursor(bmp.GetHicon());break;
				case 33 : Eraser33 = new Cursor(bmp.GetHicon());break;
				case 34 : Eraser34 = new Cursor(bmp.GetHicon());break;
				case 35 : Eraser35 = new Cursor(bmp.GetHicon());break;
				case 36 : Eraser36 = new Cursor(bmp.GetHicon());break;
				case 37 : Eraser37 = new Cursor(bmp.GetHicon());break;
				case 38 : Eraser38 = new Cursor(bmp.GetHicon());break;
				case 39 : Eraser39 = new Cursor(bmp.GetHicon());break;
				case 40 : Eraser40 = new Cursor(bmp.GetHicon());break;
				case 41 : Eraser41 = new Cursor(bmp.GetHicon());break;
				case 42 : Eraser42 = new Cursor(bmp.GetHicon());break;
				case 43 : Eraser43 = new Cursor(bmp.GetHicon());break;
				case 44 : Eraser44 = new Cursor(bmp.GetHicon());break;
				case 45 : Eraser45 = new Cursor(bmp.GetHicon());break;
				case 46 : Eraser46 = new Cursor(bmp.GetHicon());break;
				case 47 : Eraser47 = new Cursor(bmp.GetHicon());break;
				case 48 : Eraser48 = new Cursor(bmp.GetHicon());break;
				case 49 : Eraser49 = new Cursor(bmp.GetHicon());break;
				case 50 : Eraser50 = new Cursor(bmp.GetHicon());break;
				case 51 : Eraser51 = new Cursor(bmp.GetHicon());break;
				case 52 : Eraser52 = new Cursor(bmp.GetHicon());break;
				case 53 : Eraser53 = new Cursor(bmp.GetHicon());break;
				case 54 : Eraser54 = new Cursor(bmp.GetHicon());break;
				case 55 : Eraser55 = new Cursor(bmp.GetHicon());break;
				case 56 : Eraser56 = new Cursor(bmp.GetHicon());break;
				case 57 : Eraser57 = new Cursor(bmp.GetHicon());break;
				case 58 : Eraser58 = new Cursor(bmp.GetHicon());break;
				case 59 : Eraser59 = new Cursor(bmp.GetHicon());break;
				case 60 : Eraser60 = new Cursor(bmp.GetHicon());break;
				case 61 : Eraser61 = new Cursor(bmp.GetHicon());break;
				case 62 : Eraser62 = new Cursor(bmp.GetHicon());break;
				case 63 : Eraser63 = new Cursor(bmp.GetHicon());break;
				case 64 : Eraser64 = new Cursor(bmp.GetHicon());break;
				case 65 : Eraser65 = new Cursor(bmp.GetHicon());break;
				case 66 : Eraser66 = new Cursor(bmp.GetHicon());break;
				case 67 : Eraser67 = new Cursor(bmp.GetHicon());break;
				case 68 : Eraser68 = new Cursor(bmp.GetHicon());break;
				case 69 : Eraser69 = new Cursor(bmp.GetHicon());break;
				case 70 : Eraser70 = new Cursor(bmp.GetHicon());break;
				case 71 : Eraser71 = new Cursor(bmp.GetHicon());break;
				case 72 : Eraser72 = new Cursor(bmp.GetHicon());break;
				case 73 : Eraser73 = new Cursor(bmp.GetHicon());break;
				case 74 : Eraser74 = new Cursor(bmp.GetHicon());break;
				case 75 : Eraser75 = new Cursor(bmp.GetHicon());break;
				case 76 : Eraser76 = new Cursor(bmp.GetHicon());break;
				case 77 : Eraser77 = new Cursor(bmp.GetHicon());break;
				case 78 : Eraser78 = new Cursor(bmp.GetHicon());break;
				case 79 : Eraser79 = new Cursor(bmp.GetHicon());break;
				case 80 : Eraser80 = new Cursor(bmp.GetHicon());break;
				case 81 : Eraser81 = new Cursor(bmp.GetHicon());break;
				case 82 : Eraser82 = new Cursor(bmp.GetHicon());break;
				case 83 : Eraser83 = new Cursor(bmp.GetHicon());break;
				case 84 : Eraser84 = new Cursor(bmp.GetHicon());break;
				case 85 : Eraser85 = new Cursor(bmp.GetHicon());break;
				case 86 : Eraser86 = new Cursor(bmp.GetHicon());break;
				case 87 : Eraser87 = new Cursor(bmp.GetHicon());break;
				case 88 : Eraser88 = new Cursor(bmp.GetHicon());break;
				case 89 : Eraser89 = new Cursor(bmp.GetHicon());break;
				case 90 : Eraser90 = new Cursor(bmp.GetHicon());break;
				case 91 : Eraser91 = new Cursor(bmp.GetHicon());break;
				case 92 : Eraser92 = new Cursor(bmp.GetHicon());break;
				case 93 : Eraser93 = new Cursor(bmp.GetHicon());break;
				case 94 : Eraser94 = new Cursor(bmp.GetHicon());break;
				case 95 : Eraser95 = new Cursor(bmp.GetHicon());break;
				case 96 : Eraser96 = new Cursor(bmp.GetHicon());break;
				case 97 : Eraser97 = new Cursor(bmp.GetHicon());break;
				case 98 : Eraser98 = new Cursor(bmp.GetHicon());break;
				case 99 : Eraser99 = new Cursor(bmp.GetHicon());break;
				// A larger maxEraserWidth also needs a new field and a case after this one;
				// without them the extra bitmaps are drawn and then disposed with no cursor made.
				case 100 : Eraser100 = new Cursor(bmp.GetHicon());break;



			}
		}
	}
}
