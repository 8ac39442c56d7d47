/*
 * Bit flags for Oliver (1) and Squire (2); Both ORs them to 3, so values combine bitwise.
 */
using System;

[Flags]
public enum Players
{
	Oliver = 1,
	Squire = 2,
	Both = Oliver | Squire
}
