// Stand-in for the GameAnalytics SDK: gameManager imports its namespace and calls nothing in it.
namespace GameAnalyticsSDK { }
