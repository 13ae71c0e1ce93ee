/*
 * Copies a non-generic ArrayList into a typed List by casting each element in order, so an element
 * of the wrong type throws.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public static class ArrayListExtensions
{
	public static List<T> ToList<T>( this ArrayList arrayList )
	{
		var list = new List<T>( arrayList.Count );
		foreach( var item in arrayList )
			list.Add( (T)item );

		return list;
	}
}
