public static class AppSceneInfo {
    public const string CreditSceneName = "Credits";
}
