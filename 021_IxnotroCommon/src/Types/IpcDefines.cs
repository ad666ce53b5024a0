// The IPC names of the UI settings enums are the resource defines themselves, so UiConfigIpc
// carries the values the UI config stores without conversion.
global using IpcLocales = Ixnotro.Resources.Defines.Locales;
global using ThemesIpc = Ixnotro.Resources.Defines.Themes;
global using PlayerTypeIpc = Ixnotro.Resources.Defines.PlayerType;
