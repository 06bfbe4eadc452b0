/*
 * Builds month calendars from an optional XML holiday file. The constructor loads the file once.
 * GetNationalDayByYear turns one year's rules into a sorted list of NationalInfo entries keyed by
 * yyyyMMdd strings. GetMonthInfo (or CalendarMonthInfo.SetCalendar) then walks the month day by
 * day, filling a seven-slot week array that AddWeek turns into CalendarDayInfo rows. Holiday rules
 * come from the year node whose from/to range contains the year, and IsKyujitu adds substitute and
 * in-between days according to the enabled laws. The week array is shared across AddWeek calls,
 * which reset each slot to -1 after copying it, so every week starts empty.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections;

using System.Xml;
using System.IO;


namespace quaneTro
{
	public class CalendarUtil
	{
		/// <summary>
		/// Stays null when the file given to the constructor does not exist, and then every year
		/// has no holidays.
		/// </summary>
		XmlDocument doc = null;
		/// <summary>
		/// One holiday. date is an eight-character yyyyMMdd string, so comparing these fixed-width
		/// digit strings follows calendar order. type is 0 for days read from the file and 1 or 2
		/// for days added by IsKyujitu.
		/// </summary>
		public class NationalInfo
		{
			public string date="";
			public int type=0;
			public string title="";
		}
		/// <summary>
		/// Orders NationalInfo entries by their date strings; IsKyujitu uses it to sort the
		/// finished list.
		/// </summary>
		public class NationalComparer:IComparer 
		{
			public int Compare(Object x, Object y) 
			{
				NationalInfo nixx=(NationalInfo)x;
				NationalInfo niyy=(NationalInfo)y;
				int ok = nixx.date.CompareTo(niyy.date);
				return(ok);
			}
		}
		/// <summary>
		/// One substitute-holiday rule. type 1 means the rule is enabled for the year node. sd,
		/// when not empty, is a yyyyMMdd date, and rule 0 applies only to holidays after it.
		/// </summary>
		public class LawInfo
		{
			public int type=0;
			public string sd="";
		}
		public class CalendarMonthInfo
		{
			public Collection<CalendarWeekInfo> Weeks = new Collection<CalendarWeekInfo>();
			public int Year=-1;
			public int Month=-1;
			public int Day=-1;
			public int sYear=-1;
			public int sMonth=-1;
			public int sDay=-1;
			/// <summary>
			/// Fills this object for the month of dt the same way GetMonthInfo does, but leaves
			/// sYear, sMonth and sDay at -1.
			/// </summary>
			public void SetCalendar(CalendarUtil cutil,DateTime dt)
			{
				Year = dt.Year;
				Month = dt.Month;
				Day = dt.Day;

				CalendarWeekInfo cwi=null;
				int [] week=new int[7];

				ArrayList nadays = cutil.GetNationalDayByYear(dt.Year);


				string rt="";
				rt += "<month>";

				int i;
				int fweek=0;
				// -1 marks a slot that holds no day of this month.
				for(i = 0;i < 7;i++) week[i] = (-1);
				DateTime wdt = new DateTime(dt.Year,dt.Month,1);
				int nWeek = 0;
				// Walks forward from the 1st. On each Sunday after the first iteration, the
				// finished week is flushed through AddWeek before the Sunday is stored. Example: a
				// month starting on a Wednesday gives a first row whose Sunday to Tuesday slots
				// stay -1.
				for(i = 1;i < 32;i++)
				{
					if(wdt.DayOfWeek == DayOfWeek.Sunday)
					{
						if(fweek == 1)
						{
							cwi = new CalendarWeekInfo();
							this.Weeks.Add(cwi);
							week=cutil.AddWeek(cwi,dt,nadays,week,nWeek);
							nWeek++;
						}
					}
					switch(wdt.DayOfWeek)
					{
						case DayOfWeek.Sunday:
							week[0] = wdt.Day;
							break;
						case DayOfWeek.Monday:
							week[1] = wdt.Day;
							break;
						case DayOfWeek.Tuesday:
							week[2] = wdt.Day;
							break;
						case DayOfWeek.Wednesday:
							week[3] = wdt.Day;
							break;
						case DayOfWeek.Thursday:
							week[4] = wdt.Day;
							break;
						case DayOfWeek.Friday:
							week[5] = wdt.Day;
							break;
						case DayOfWeek.Saturday:
							week[6] = wdt.Day;
							break;
					}
					wdt = wdt.AddDays(1);
					// Once adding a day rolls over into the next month, setting i past the loop
					// bound ends the walk.
					if(wdt.Day == 1)
					{
						i = 33;
					}
					fweek = 1;
				}

				// The last, possibly partial week is flushed here, because no following Sunday
				// triggers it inside the loop.
				cwi = new CalendarWeekInfo();
				this.Weeks.Add(cwi);
				cutil.AddWeek(cwi,dt,nadays,week,nWeek);
			}
		}
		public class CalendarWeekInfo
		{
			public int no;
			public Collection<CalendarDayInfo> Days = new Collection<CalendarDayInfo>();
			public CalendarWeekInfo()
			{
			}
		}
		public class CalendarDayInfo
		{
			/// <summary>
			/// Day of the month, or -1 for an empty slot; AddWeek sets DayType from the holiday
			/// list and the column.
			/// </summary>
			public int Day=-1;
			public int DayType=-1;
			public string Title="";
			public bool Selected =false;
			/// <summary>
			/// Row and column in the month grid; nDay 0 is Sunday and 6 is Saturday.
			/// </summary>
			public int nWeek=-1;
			public int nDay=-1;
		}

		/// <summary>
		/// national is a file path; a missing file is ignored rather than reported.
		/// </summary>
		public CalendarUtil(string national)
		{
			if(File.Exists(national))
			{
				doc = new XmlDocument();
				doc.Load(national);
			}

		}
		
		/// <summary>
		/// Maps a weekday to its column, Sunday 0 through Saturday 6, the same layout the week
		/// arrays use.
		/// </summary>
		public int NoOfWeek(DateTime dt)
		{
			int week=0;
			switch(dt.DayOfWeek)
			{
				case DayOfWeek.Sunday:
					week=0;
					break;
				case DayOfWeek.Monday:
					week=1;
					break;
				case DayOfWeek.Tuesday:
					week=2;
					break;
				case DayOfWeek.Wednesday:
					week=3;
					break;
				case DayOfWeek.Thursday:
					week=4;
					break;
				case DayOfWeek.Friday:
					week=5;
					break;
				case DayOfWeek.Saturday:
					week=6;
					break;
			}
			return(week);
		}

		
		/// <summary>
		/// Returns, as two digits, the day of the ww-th occurrence of weekday dd, counting from dt;
		/// callers pass the 1st of a month. Example: ww 2 and dd 1 in a month whose 1st is a
		/// Wednesday finds Mondays on the 6th and 13th and returns "13". If there is no match
		/// within 31 days it returns "01".
		/// </summary>
		public string GetDateByWeekDay(DateTime dt, int ww, int dd)
		{
			int cnt=0;

			for(int i = 0;i < 31;i++)
			{
				if(NoOfWeek(dt) == dd)
				{
					cnt ++;
				}
				if(cnt == ww)
				{
					return(dt.Day.ToString("00"));
				}
				dt = dt.AddDays(1);
			}

			return("01");
		}

		
		/// <summary>
		/// Parses a yyyyMMdd string, adds n days through DateTime so month and year ends roll over,
		/// and formats the result back to yyyyMMdd. Throws if the string is shorter than eight
		/// characters or not numeric.
		/// </summary>
		public string AddDayDate(string date, int n)
		{
			DateTime dt = new DateTime(Convert.ToInt32(date.Substring(0,4)),
				Convert.ToInt32(date.Substring(4,2)),
				Convert.ToInt32(date.Substring(6,2)));
			dt = dt.AddDays(n);
			string d1 = dt.Year.ToString("0000") 
				+ dt.Month.ToString("00") 
				+ dt.Day.ToString("00");
			return(d1);
		}

		
		/// <summary>
		/// Linear search for an entry whose yyyyMMdd date is exactly equal.
		/// </summary>
		public bool IsNationalDay(ArrayList ar,string date)
		{

			for(int i = 0;i < ar.Count;i++)
			{
				NationalInfo ni=(NationalInfo)ar[i];
				if(ni.date == date)
				{
					return(true);
				}
			}
			return(false);
		}
		
		public bool IsSunday(string date)
		{
			DateTime dt = new DateTime(Convert.ToInt32(date.Substring(0,4)),
				Convert.ToInt32(date.Substring(4,2)),
				Convert.ToInt32(date.Substring(6,2)));
			if(dt.DayOfWeek == DayOfWeek.Sunday)
			{
				return(true);
			}
			return(false);
		}
		
		/// <summary>
		/// Adds derived holidays to ar in place, then sorts it. New entries collect in acopy and
		/// join ar only after all three rule passes, so a day added by one pass is not treated as a
		/// holiday by another pass in the same call.
		/// </summary>
		public void IsKyujitu(ArrayList ar,LawInfo [] laws)
		{
			ArrayList acopy = new ArrayList();
			int i;

			// 国民の休日
			if(laws[2].type == 1)
			{
				// A lone non-holiday between two holidays becomes a type 1 entry: when date+2 is a
				// holiday and date+1 is not, date+1 is added.
				for(i = 0;i < ar.Count;i++)
				{
					NationalInfo ni=(NationalInfo)ar[i];
					string d1=AddDayDate(ni.date,2);
					if(IsNationalDay(ar,d1))
					{
						d1 = AddDayDate(ni.date,1);
						if(!IsNationalDay(ar,d1))
						{
							NationalInfo ni1 = new NationalInfo();
							ni1.date = d1;
							ni1.type = 1;
							ni1.title = "国民の休日";
							acopy.Add(ni1);
						}
					}
				}
			}
			// 振替休日
			if(laws[0].type == 1)
			{
				// Rule 0 moves a Sunday holiday to the next day, but only when that day is not
				// already a holiday; nothing is added otherwise. If sd is set, only holidays dated
				// strictly after sd count.
				for(i = 0;i < ar.Count;i++)
				{
					NationalInfo ni=(NationalInfo)ar[i];
					int fsd=1;
					if(laws[0].sd != "")
					{
						if(ni.date.CompareTo(laws[0].sd) > 0)
						{
							fsd = 1;
						}
						else
						{
							fsd = 0;
						}
					}
					if(fsd == 1)
					{
						if(IsSunday(ni.date))
						{
							string d1=AddDayDate(ni.date,1);
							if(!IsNationalDay(ar,d1))
							{
								NationalInfo ni1 = new NationalInfo();
								ni1.date = d1;
								ni1.type = 2;
								ni1.title = "振替え休日";
								acopy.Add(ni1);
							}
						}
					}
				}
			}
			// 振替休日(国民の休日考慮)
			if(laws[1].type == 1)
			{
				// Rule 1 works like rule 0 without the sd limit. It steps forward over consecutive
				// holidays until it reaches the first day that is not one.
				for(i = 0;i < ar.Count;i++)
				{
					NationalInfo ni=(NationalInfo)ar[i];
					if(IsSunday(ni.date))
					{
						int j=1;
						while(j != -1)
						{
							string d1=AddDayDate(ni.date,j);
							if(!IsNationalDay(ar,d1))
							{
								NationalInfo ni1 = new NationalInfo();
								ni1.date = d1;
								ni1.type = 2;
								ni1.title = "振替え休日";
								acopy.Add(ni1);
								j = -1;
							}
							else
							{
								j++;
							}
						}
					}
				}
			}
			for(i = 0;i < acopy.Count;i++)
			{
				NationalInfo ni=(NationalInfo)acopy[i];
				ar.Add(ni);
			}
			// Sorting restores date order after the appended entries.
			IComparer cmp=new NationalComparer();
			ar.Sort(cmp);
		}
		
		/// <summary>
		/// Picks the first child of /top/years whose inclusive from..to range contains yy, reading
		/// both bounds with 0 passed to XmlUtil as the default. Returns null when no range matches.
		/// </summary>
		public XmlNode GetYearNode(XmlDocument doc,int yy)
		{
			XmlNode nyears = doc.SelectSingleNode("/top/years");
			for(int y = 0;y < nyears.ChildNodes.Count;y++)
			{
				int from = XmlUtil.GetInnerInt(nyears.ChildNodes[y],"from",0);
				int to = XmlUtil.GetInnerInt(nyears.ChildNodes[y],"to",0);

				if(yy >= from && yy <= to)
				{
					return(nyears.ChildNodes[y]);
				}
			}
			return(null);
		}

		
		/// <summary>
		/// Each child's inner text is a rule number from 1 to 3 that enables laws[number-1]; any
		/// other number throws. Rules that are not listed keep type 0 and an empty sd.
		/// </summary>
		public LawInfo []  GetLaws(XmlNode fNode)
		{
			LawInfo [] levs=new LawInfo[3];
			levs[0] = new LawInfo();
			levs[1] = new LawInfo();
			levs[2] = new LawInfo();
			for(int j = 0;j < fNode.ChildNodes.Count;j++)
			{
				int jj=Convert.ToInt32(fNode.ChildNodes[j].InnerText)-1;
				levs[jj].type=1;
				XmlAttribute xa = fNode.ChildNodes[j].Attributes["sd"];
				if(xa != null)
				{
					levs[jj].sd = xa.Value;
				}
			}
			return(levs);
		}
		
		/// <summary>
		/// Returns an empty list when no file was loaded or no year range matches.
		/// </summary>
		public ArrayList GetNationalDayByYear(int yy)
		{
			ArrayList adays=new ArrayList();
			
			if(doc == null)
			{
				return(adays);
			}

			XmlNode nNode=GetYearNode(doc,yy);
			if(nNode == null)
			{
				return(adays);
			}
			
			XmlNode fNode = nNode.SelectSingleNode("laws");
			LawInfo [] laws=GetLaws(fNode);
			
			XmlNode nationals = nNode.SelectSingleNode("nationals");
			for(int i = 0;i < nationals.ChildNodes.Count;i++)
			{
				int fdo=1;
				// An at attribute limits the entry to that single year; without it the entry
				// applies to every year in the range.
				XmlAttribute xa=nationals.ChildNodes[i].Attributes["at"];
				if(xa != null)
				{
					fdo = 0;
					if(xa.Value == yy.ToString())
					{
						fdo = 1;
					}
				}
				if(fdo == 1)
				{
					string month = XmlUtil.GetInnerText(nationals.ChildNodes[i],"month","1");
					DateTime dt = new DateTime(yy,Convert.ToInt32(month),1);
					
					// type 0 is a fixed day whose date text is appended as is, so it must be two
					// digits to keep the eight-character key. type 1 is the week-th weekday, found
					// with GetDateByWeekDay. type 2 evaluates calc, with #year# replaced by the
					// year, and appends the result as the day. Any other type adds nothing.
					fNode = nationals.ChildNodes[i].SelectSingleNode("type");
					if(fNode.InnerText == "0")
					{
						fNode = nationals.ChildNodes[i].SelectSingleNode("date");
						NationalInfo ni=new NationalInfo();
						ni.date = (dt.Year.ToString("0000") 
							+ dt.Month.ToString("00")
							+ fNode.InnerText);
						ni.type = 0;
						ni.title = XmlUtil.GetInnerText(nationals.ChildNodes[i],"title","");
						adays.Add(ni);
					}
					else if(fNode.InnerText == "1")
					{
						int week=XmlUtil.GetInnerInt(nationals.ChildNodes[i],"week",-1);
						int day=XmlUtil.GetInnerInt(nationals.ChildNodes[i],"day",-1);
						string wday = GetDateByWeekDay(dt,week,day);
						NationalInfo ni=new NationalInfo();
						ni.date = (dt.Year.ToString("0000") 
							+ dt.Month.ToString("00")
							+ wday);
						ni.type = 0;
						ni.title = XmlUtil.GetInnerText(nationals.ChildNodes[i],"title","");
						adays.Add(ni);
					}
					else if(fNode.InnerText == "2")
					{
						string calc = XmlUtil.GetInnerText(nationals.ChildNodes[i],"calc","");
						calc = calc.Replace("#year#",dt.Year.ToString());
						CalcUtil cul1 = new CalcUtil();
						string wday = cul1.mCalc(calc);
						NationalInfo ni=new NationalInfo();
						ni.date = (dt.Year.ToString("0000") 
							+ dt.Month.ToString("00")
							+ wday);
						ni.type = 0;
						ni.title = XmlUtil.GetInnerText(nationals.ChildNodes[i],"title","");
						adays.Add(ni);
					}
				}
			}
			// Derived days are added only after all file entries are collected, because the rules
			// check the list for neighbouring holidays.
			IsKyujitu(adays,laws);
			return(adays);
		}
		
		/// <summary>
		/// Builds the yyyyMMdd key from the parts and returns the first matching entry, or null.
		/// </summary>
		public NationalInfo GetNationalType(int yy,int mm,int dd,ArrayList nadays)
		{
			string date = yy.ToString("0000") + mm.ToString("00") + dd.ToString("00");
			for(int i = 0;i < nadays.Count;i++)
			{
				NationalInfo ni=(NationalInfo)nadays[i];
				if(ni.date == date)
				{
					return(ni);
				}
			}
			return(null);
		}
		
		/// <summary>
		/// Renders an empty slot (-1) as an empty string.
		/// </summary>
		public string PrintDay(int dd)
		{
			string rt="";
			if(dd > (-1))
			{
				rt = dd.ToString();
			}
			return(rt);
		}
		
		/// <summary>
		/// Turns the seven slots into CalendarDayInfo objects for row nWeek. A holiday gets its
		/// holiday type plus 2: 2 for file entries, and 3 or 4 for derived ones. Other days get 0
		/// in the Sunday column, 1 in the Saturday column, and -1 elsewhere or for empty slots.
		/// Each slot is reset to -1 and the same array is returned, so the caller's next week
		/// starts empty.
		/// </summary>
		public int [] AddWeek(CalendarWeekInfo cwi,DateTime dt,ArrayList nadays,int [] week,int nWeek)
		{
			int o;
			for(o = 0;o < 7;o++)
			{
				CalendarDayInfo nc=new CalendarDayInfo();
				nc.nWeek = nWeek;
				nc.nDay = o;
				nc.Day = week[o];
				if(week[o] > -1)
				{
					NationalInfo ni=GetNationalType(dt.Year,dt.Month,week[o],nadays);
					if(ni != null)
					{
						nc.DayType = ni.type + 2;
						nc.Title = ni.title;
					}
					else
					{
						if(o == 0)
						{
							nc.DayType = 0;
						}
						else if(o == 6)
						{
							nc.DayType = 1;
						}
					}
				}
				cwi.Days.Add(nc);
				week[o] = (-1);
			}
			return(week);
		}
		/// <summary>
		/// Builds the calendar for the month of date; an empty date means today's date from
		/// StringUtil. sYear, sMonth and sDay keep the requested day alongside Year, Month and Day.
		/// </summary>
		public CalendarMonthInfo GetMonthInfo(string date)
		{
			CalendarMonthInfo cri = new CalendarMonthInfo();
			
			StringUtil sutil = new StringUtil();
			if(date == "")
			{
				date = sutil.GetDateString(sutil.GDS_YYYYMMDD);
			}
			DateTime dt = sutil.GetDateTime(date,0);
			
			cri.Year = dt.Year;
			cri.Month = dt.Month;
			cri.Day = dt.Day;

			cri.sYear = dt.Year;
			cri.sMonth = dt.Month;
			cri.sDay = dt.Day;
			ArrayList nadays = GetNationalDayByYear(dt.Year);
			string rt="";
			
			rt += "<month>";

			int i;

			int fweek=0;
			int [] week=new int[7];
			for(i = 0;i < 7;i++) week[i] = (-1);
			DateTime wdt = new DateTime(dt.Year,dt.Month,1);
			int nWeek = 0;
			CalendarWeekInfo cwi=null;
			
			// Same walk as SetCalendar: flush the week on each Sunday after the first day, stop
			// when the month rolls over, then flush the last week.
			for(i = 1;i < 32;i++)
			{
				if(wdt.DayOfWeek == DayOfWeek.Sunday)
				{
					if(fweek == 1)
					{
						cwi = new CalendarWeekInfo();
						week=AddWeek(cwi,dt,nadays,week,nWeek);
						nWeek++;
						cri.Weeks.Add(cwi);
					}
				}
				switch(wdt.DayOfWeek)
				{
					case DayOfWeek.Sunday:
						week[0] = wdt.Day;
						break;
					case DayOfWeek.Monday:
						week[1] = wdt.Day;
						break;
					case DayOfWeek.Tuesday:
						week[2] = wdt.Day;
						break;
					case DayOfWeek.Wednesday:
						week[3] = wdt.Day;
						break;
					case DayOfWeek.Thursday:
						week[4] = wdt.Day;
						break;
					case DayOfWeek.Friday:
						week[5] = wdt.Day;
						break;
					case DayOfWeek.Saturday:
						week[6] = wdt.Day;
						break;
				}
				wdt = wdt.AddDays(1);
				if(wdt.Day == 1)
				{
					i = 33;
				}
				fweek = 1;
			}

			cwi = new CalendarWeekInfo();
			AddWeek(cwi,dt,nadays,week,nWeek);
			cri.Weeks.Add(cwi);
			return(cri);
		}
	}
}
