namespace DravoDor { static class ResourceManager { public static void InitResource() { } } }
