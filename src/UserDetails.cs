/*
 * Records a file name, user name, time and lock flag, and the four-argument constructor also
 * copies them into a list.
 */
using System;
using System.Collections;

namespace ResourceRebuild
{
	[Serializable]
	public class UserDetails : MarshalByRefObject
	{
		
		private string m_fileName; 
		private string m_userName; 
		private DateTime m_dateTime; 
		private bool m_lock;
		private ArrayList m_udetails;



		/// <summary>
		/// Leaves every field at its default, so UDetails returns null.
		/// </summary>
		public UserDetails()
		{
			
		}

   

		public UserDetails(string uname , string fname , DateTime dtime , bool _lock)
		{
			m_fileName = fname ; 
			m_userName = uname ;
			m_dateTime = dtime ;
			m_lock = _lock;
			// The list holds the values in this order: file name, user name, time, lock.
			m_udetails = new ArrayList();
			m_udetails.Add(m_fileName);
			m_udetails.Add(m_userName);
			m_udetails.Add(m_dateTime);
			m_udetails.Add(m_lock);
		}

        /// <summary>
        /// The property setters below do not update this list, so it keeps the constructor's
        /// values.
        /// </summary>
        public ArrayList UDetails 
		{
			get 
			{
				return m_udetails ; 
			}
		}


		public string FileName 
		{
			get 
			{ 
				return m_fileName; 
			} 
			set 
			{ 
				m_fileName = value; 
			} 
		} 
    

		public string UserName 
		{ 
			get 
			{
				return m_userName; 
			} 
			set 
			{ 
				m_userName = value; 
			} 
		} 
		

		public DateTime Date_Time { get { return m_dateTime; } set { m_dateTime = value; } } 
    
		public bool Lock { get { return m_lock; } set { m_lock = value; } } 






	}
}
