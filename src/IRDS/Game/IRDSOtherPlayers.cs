/*
 * Empty type whose obsolete-as-error mark makes any use a compile error.
 */
using System;

namespace IRDS.Game
{
	[Obsolete("Please use IRDSPlayersSettings class instead", true)]
	public class IRDSOtherPlayers
	{
	}
}
