/*
 * Serializable input-form preference; a new instance puts the separator at 100.
 */
using System;

namespace DataFrontEnd
{
	[Serializable]
	public class InputFormPrefs
	{
		public int SeparatorPosition;

    	public InputFormPrefs()
		{
			SeparatorPosition=100;
		}
	}
}
