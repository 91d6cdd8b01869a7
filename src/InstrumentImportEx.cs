using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

/// <summary>
/// Derives an equipment code from an instrument tag; an empty string means no valid code was found,
/// so callers must test for empty rather than null.
/// </summary>
public static class InstrumentImportEx {
	public static string AttemptDeriveEquipmentCode(string tagIdentifier) {
		// on rare instances a tag identifier will be an equipment code
		// we need to derive equipment code from these items
		// example of equipment code in tag identifier - PSV108A
		// when deriving the equipment code from the name, the possibilities are delimited by a dash or begin with letters and end in numbers

		// first we split the tag by the dash symbol
		var sl = tagIdentifier.Split('-');
		if(sl.Length == 1) {
			// next we query if the tag begins with letters followed by numbers
			List<string> l = Regex.Split(tagIdentifier, "(?<=[a-zA-Z])(?=\\d)").ToList();

			// The regex splits only where a letter is followed by a digit, so "PSV108A" gives
			// "PSV" first; with no such boundary l[0] is the whole tag.
			if(InstrumentUtil.QueryIfValidEquipmentCode(l[0])) {
				return l[0];
			}
		} else if(sl.Length == 2) {
			// next we query if the tag is split into two parts by the dash symbol
			if(InstrumentUtil.QueryIfValidEquipmentCode(sl[0])) {
				return sl[0];
			}
		} else if(sl.Length == 3) {
			// last we query if the tag is split into three parts by the dash symbol
			if(InstrumentUtil.QueryIfValidEquipmentCode(sl[1])) {
				return sl[1];
			}
		}

		// Four or more dash parts are never checked.
		return "";
	}
}
