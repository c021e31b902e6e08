/*
 * Settings key holding the last folders used in the open and save file dialogs; both entries
 * default to null.
 */
using System.Reflection;
using JetBrains.Application.Settings;

namespace JetBrains.Profilers.Settings;

[SettingsKey(typeof(Missing), "Settings to save last opened folder in OpenFile[Folder]Dialog.")]
public class CommonFileDialogsSettings
{
  [SettingsEntry(null, "Last opened folder/file in OpenFile[Folder]Dialog.")]
  public readonly string OpenFolder;

  [SettingsEntry(null, "Last opened folder/file in SaveFileDialog.")]
  public readonly string SaveFolder;
}
