namespace BelneLia.AspenCxs.CxsViewModel
{
    public static class CxsCaseHelper
    {
        // The data provider that opens the case files of the application.
        public static CxsDataProvider MyDataProvider { get; } = new CxsDataProvider();
    }
}
