global using PlayerTypeIpc = Ixnotro.Resources.Defines.PlayerType;
