namespace SYNEVAN
{
	public enum MLanguageType
	{
		MChinese,
		MEnglish
	}

	public enum MCameraRoamType
	{
		MRoam_DotOrbit,
		MRoam_Person
	}

	// Valued as the native measure codes that IBIMViewMeasureCLR.getMeasureType maps back.
	public enum MSMeasureType
	{
		MAngle = -1,
		MCoordinate = 1,
		MYComponentWatch = 2,
		MYPathWatch = 3,
		MYRoamWatch = 4,
		MYPickLine = 5,
		MZone = 6
	}

	// The element field a search compares; the first four also order the component tree.
	public enum MSearchKeyType
	{
		MProject,
		MFloor,
		MDomain,
		MCategory,
		MName,
		MID,
		MGUID
	}

	public enum MModelKeyType
	{
		MProject,
		MFloor,
		MDomain,
		MCategory
	}

	public enum QGrowthType
	{
		QBottomUp,
		QTopDown
	}

	public enum MSLeftMouseOperation
	{
		MRotate,
		MPan
	}
}
