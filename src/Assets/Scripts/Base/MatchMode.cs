/*
 * Enumerates three match modes, Exists, Search and Separate, valued 0 to 2.
 */
using UnityEngine;

public enum MatchMode
{
	Exists,
	Search,
	Separate
}
