/*
 * Numeric codes for validation, payroll group and locking failures, kept in one place for callers
 * to share.
 */
namespace Torderel.Privomex.Custom.SapConv.All
{
    public static class ErrorCodes
    {
        public const int Validierung = 10001;

        public const int PayrollGroupUndefined = 100100;
        public const int PayrollGroupMalformed = 100200;
        public const int PayrollGroupMissing = 100300;

        public const int NukoLockedOb = 12002;
        public const int SingleUserLock = 24513;
    }
}
