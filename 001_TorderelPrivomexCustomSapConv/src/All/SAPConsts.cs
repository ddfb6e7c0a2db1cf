/*
 * Date and year bounds; MAX_DATE is written day first, matching the DMY session setting.
 */
namespace Torderel.Privomex.Custom.SapConv.All
{
  public static class SAPConsts
	{
		public const string	MAX_DATE	= "31.12.9999";
		public const int		MAX_YEAR	= 9999;
		public const int		MIN_YEAR	= 1;

	}
}
