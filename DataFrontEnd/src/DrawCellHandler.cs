/*
 * Pairs a BitmapHandler with an Image; the class has no logic beyond an empty constructor.
 */
using System.Drawing;
using Parameters;

namespace DataFrontEnd
{
	public class DrawCellHandler
	{
		public BitmapHandler BitmapMaker;
		public Image Bitmap;

		public DrawCellHandler(){}
	}
}
