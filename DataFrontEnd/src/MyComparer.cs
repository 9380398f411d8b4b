/*
 * IComparer that reports every x as greater than y, whatever the arguments.
 */
using System.Collections;

namespace DataFrontEnd
{
	public class MyComparer:IComparer
	{
		public MyComparer()
		{
		}
		public virtual int Compare(object x, object y){
			return 1;	}
	}
}
