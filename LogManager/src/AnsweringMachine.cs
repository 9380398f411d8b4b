using System;
using System.Collections;

namespace LogManager
{
	[Serializable()]
	public class AnsweringMachine
	{
		private ArrayList Answers;
		
		private LogMessage FindAnswer( LogMessage m )
		{
			foreach( LogMessage tested in this.Answers )
			{
				if( tested.ActionName == m.ActionName &&
					tested.LoggedBy == m.LoggedBy &&
					tested.Text == m.Text )
				{
					return tested;
				}
			}
			
			return null;
		}
		
		public AnsweringMachine()
		{
			this.Answers = new ArrayList();
		}
		
		public String Answer( LogMessage m )
		{
			LogMessage answer = this.FindAnswer(m);
			
			if( answer != null )
				return answer.Answer;
			else
				return null;
		}
		
		/// <summary>
		/// Return the answers. Please notice that any modification on the return array dynamic data
		/// will impact the Answering Machine. Never use the return array to iterate over its element,
		/// since the array is free to change during the iteration, use AnsweringMachine.Answer( Message )
		/// when you want to know how should be replied to a message
		/// </summary>
		/// <returns>An ArryList of LogMessage of known answers</returns>
		public ArrayList GetAnswers()
		{
			return this.Answers;
		}
		
		public void AddAnswer( LogMessage m )
		{
			LogMessage answer = this.FindAnswer(m);
			
			if( answer == null )
			{
				this.Answers.Add(m);
			}
			else
			{
				answer.Answer = m.Answer;
			}
		}
	}
}
