namespace Sorting {
using System;
using System.Collections;

/// <summary>
/// Implements the <see cref="System.Collections.IComparer" />
/// </summary>
/// <seealso cref="System.Collections.IComparer" />
internal class ItemOrderComparer : IComparer
{
    public int Compare(object o, object s)
    {
		object as_;
		object be;
		// Both tables are looked up under the same decoded key; a missing entry or a non-table
		// argument yields null.
		as_=((o as Hashtable) [(Licensing.StringDecoder.ProtectionGuard.DecodeBase64 ("SQBEAA==")) as object]);
		be=((s as Hashtable) [(Licensing.StringDecoder.ProtectionGuard.DecodeBase64 ("SQBEAA==")) as object]);
		// A missing identifier on either side compares as equal, leaving that pair's relative
		// order unchanged.
		if((as_==null)||(be==null)) { return 0; }
		return Convert.ToInt32 (as_) - Convert.ToInt32 (be);
	}
}
}
