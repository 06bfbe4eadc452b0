/*
 * Plain data holders for a custom list view: column header settings, rows, the cells inside each
 * row, and a tag record. Apart from field defaults, the only logic is in the row and cell
 * constructors, which put the given text into a cell.
 */
using System;
using System.Windows.Forms;
using System.Collections.ObjectModel;

namespace SyriRel
{
    public	class ListTagInfo{
        public	string	m_dn = "";
        public	int		m_no = -1;
        public	string	m_host = "";
        public	string[]	m_dat = null;
    }

    public class myColumnHeader
	{
		public	string	Text = "";
		public	string 	Name = "";
		public	int		Width = 0;
		public	int		Style = 0;
		public	int		m_stat = 0;
		public	int		m_no = -1;
		public	int		nSort = -1;
		public	int		SFormat = 0;
	}
    
    public	class myListViewItem
    {
        public	Collection<myListViewSubItem> SubItems = new Collection<myListViewSubItem>();
        public	object	Tag = null;
        public	bool	Selected = false;
        public	int	Index = -1;
        public	int m_no = -1;
        public	int m_Id = -1;
        public	int	m_idxno = -1;
		public	myListViewItem(){}
		/// <summary>
		/// Unlike the parameterless constructor, this one leaves the row holding exactly one cell,
		/// whose Text is txt, at SubItems index 0.
		/// </summary>
		public	myListViewItem( string txt ){
			myListViewSubItem sbi = new myListViewSubItem( txt );
			SubItems.Add( sbi );
		}
    }

    public class myListViewSubItem
	{
		public	string	Text="";
        public object Tag = null;

		public	myListViewSubItem(){}
		public	myListViewSubItem( string txt ){
			Text = txt;
		}
    }
}
