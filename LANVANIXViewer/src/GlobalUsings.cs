global using CommunityToolkit.Mvvm.ComponentModel;
global using CommunityToolkit.Mvvm.Input;
global using DevExpress.Xpf.Charts;
global using System.IO;
global using System.Windows;
