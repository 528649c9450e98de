/*
 * Orders Hashtables by an integer field whose key is a decoded Base64 string; a missing value on
 * either side compares equal.
 */
namespace Sorting {
using System;
using System.Collections;

/// <summary>
/// Implements the <see cref="System.Collections.IComparer" />
/// </summary>
/// <seealso cref="System.Collections.IComparer" />
internal class ItemOrderComparer : IComparer
{
    public int Compare(object x, object y)
    {
		object xOrder;
		object yOrder;
		xOrder=(x as Hashtable) [Licensing.StringDecoder.ProtectionGuard.DecodeBase64 ("SQBEAA==")];
		yOrder=(y as Hashtable) [Licensing.StringDecoder.ProtectionGuard.DecodeBase64 ("SQBEAA==")];
		if((xOrder==null)||(yOrder==null)) { return 0; }
		// Subtraction orders by value, e.g. 3 - 7 gives -4 so x sorts first.
		return Convert.ToInt32 (xOrder) - Convert.ToInt32 (yOrder);
	}
}
}
