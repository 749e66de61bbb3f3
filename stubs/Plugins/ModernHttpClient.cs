// Stand-in for the ModernHttpClient library: only its namespace is imported.
namespace ModernHttpClient { internal class Placeholder { } }
