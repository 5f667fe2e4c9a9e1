namespace PMSBL.Entity
{
	/// <summary>
	/// Represents a group of documents (i.e. in a library) in PMS
	/// </summary>
	public class DocumentsLibrary : PMSBL.Entity.BaseEntity
	{
		/// <summary>
		/// Backing field for ID. It starts at 0 until a value is assigned.
		/// </summary>
		int _ID;
		public int ID
		{
			get
			{
				return this._ID;
			}
			set
			{
				this._ID = value;
			}
		}
		string _DocumentsLink;
		public string DocumentsLink
		{
			get
			{
				return this._DocumentsLink;
			}
			set
			{
				this._DocumentsLink = value;
			}
		}
	}

}
