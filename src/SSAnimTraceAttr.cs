using System;

/// <summary>
/// Which parameters a SpriteStudio trace target follows; SSTraceTarget combines them as bit flags.
/// </summary>
[Flags]
public enum SSAnimTraceAttr
{
	SS_NONE		= 0,
	SS_POS_X	= 1 << 0,
	SS_POS_Y	= 1 << 1,
	SS_ROT		= 1 << 2,
	SS_SCALE_X	= 1 << 3,
	SS_SCALE_Y	= 1 << 4,
	SS_TRANS	= 1 << 5,
}
