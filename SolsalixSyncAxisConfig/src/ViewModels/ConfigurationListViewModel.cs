/*
 * Keeps the open configuration documents and the current one in a lazily created shared instance.
 * Opening reads a stream through Serializer, wraps the result in a ConfigurationViewModel, adds it
 * and makes it current, backing up the previously current item. Reopening a file name already in
 * the list (compared case-insensitively) first removes the existing entry. Removing goes through
 * TrySave, whose message box lets the user save first or cancel the removal. The new, open and
 * save commands call these methods or the current item's own commands.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Solsalix.SyncAxisConfig.Model;
using Solsalix.SyncAxisConfig.Model.Entities;
using Solsalix.SyncAxisConfig.Mvvm;

namespace Solsalix.SyncAxisConfig.ViewModels
{
    public class ConfigurationListViewModel:ObservableEntity
    {
        /// <summary>
        /// Created on the first read of Instance; the public constructor can still create separate
        /// instances.
        /// </summary>
        static ConfigurationListViewModel instance=null;
        ObservableCollectionEx<ConfigurationViewModel> configurationItems;
        ConfigurationViewModel current=null;
        public ConfigurationListViewModel():base()
        {}
        ~ConfigurationListViewModel()
        {}

        public static ConfigurationListViewModel Instance
        {
            get
            {
                if(instance==null)
                    instance=new ConfigurationListViewModel();
                return instance;
            }
        }

        public IEnumerable<ConfigurationViewModel> Items
        {
            get
            {
                if(configurationItems==null)
                    configurationItems=new ObservableCollectionEx<ConfigurationViewModel>();
                return configurationItems;
            }
        }

        /// <summary>
        /// With nothing selected, the first item becomes current, and the change is raised on the
        /// synchronization context after a short delay rather than inside this getter.
        /// TaskScheduler.FromCurrentSynchronizationContext throws when the calling thread has no
        /// synchronization context.
        /// </summary>
        public ConfigurationViewModel Current
        {
            get
            {
                if(current==null)
                {
                    current=Items.FirstOrDefault();
                    if(current!=null) // make sure the UI is updated...
                        Task.Delay(1).ContinueWith(x => OnNotifyPropertyChanged(), TaskScheduler.FromCurrentSynchronizationContext());
                }
                return current;
            }
            // A non-null value missing from the list is added to it, so an assigned item is always
            // listed.
            set
            {
                if(current!=value)
                {
                    current=value;

                    if(value!=null)
                    {
                        ObservableCollectionEx<ConfigurationViewModel> list=Items as ObservableCollectionEx<ConfigurationViewModel>;
                        if(!list.Contains(current))
                            list.Add(current);
                    }
                    OnNotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// A file name containing a backslash is taken as a saved path, and the prompt appears only
        /// when it has changes; any other name always asks to Save As. Yes runs the save, No
        /// continues without saving, and Cancel returns false; rv is never changed, so every other
        /// path returns true.
        /// </summary>
        public bool TrySave(ConfigurationViewModel item)
        {
            bool rv=true;
            if(item.FileName.Contains('\\'))
            {   // we have set the fileName as the path
                if(item.HasChanges)
                {
                    string caption="Unsaved Changes";
                    MessageBoxResult mbr= MessageBox.Show("File: "+item.FileName+" has unsaved changes.\n\nDo you want to save?", caption, MessageBoxButton.YesNoCancel,MessageBoxImage.Question);
                    if(mbr==MessageBoxResult.Yes)
                        item.SaveFileCommand.Execute(null);
                    else
                    if(mbr==MessageBoxResult.Cancel)
                        return false;
                }
            }
            else
            {
                string caption="Unsaved File";
                MessageBoxResult mbr= MessageBox.Show("File: "+item.FileName+" has not been saved.\n\nDo you want to save?", caption, MessageBoxButton.YesNoCancel,MessageBoxImage.Question);
                if(mbr==MessageBoxResult.Yes)
                    item.SaveFileAsCommand.Execute(null);
                else
                if(mbr==MessageBoxResult.Cancel)
                    return false;
            }
            return rv;
        }

        /// <summary>
        /// The stream stays open only for the inner OpenFile call.
        /// </summary>
        public void OpenFile(string fn)
        {
            using(FileStream fileToOpen=new FileStream(fn, FileMode.Open, FileAccess.Read))
                OpenFile(fileToOpen,fn);
        }

        /// <summary>
        /// Unlike Remove, this drops the item without a save prompt, then reads the file again from
        /// disk. A missing file returns false and leaves the list unchanged.
        /// </summary>
        public bool ReloadConfig(ConfigurationViewModel item)
        {
            bool rv=true;
            string fileName=item.FileName;
            if(!File.Exists(fileName))
                return false;
            if(configurationItems.Contains(item))
            {
                if(item==Current)
                    Current=null;
                configurationItems.Remove(item);
                // Reads the field rather than the property, so the getter's first-item fallback
                // does not run; the last remaining item becomes current.
                if(current==null)
                {
                    Current=configurationItems.LastOrDefault();
                }
            }
            OpenFile(fileName);
            return rv;
        }

        /// <summary>
        /// Items are removed from the front one by one; the first cancelled save prompt stops the
        /// loop and returns false, leaving the rest open.
        /// </summary>
        public bool RemoveAll()
        {
            while(configurationItems.Count>0)
            {
                ConfigurationViewModel item=configurationItems[0];
                if(!Remove(item))
                    return false;
            }
            return true;
        }

        public bool RemoveAllButOne(ConfigurationViewModel item)
        {
            // Walks backwards so removing an entry does not shift the indices still to be visited.
            // Matching is by FileName, so any item with the kept item's name also stays. A
            // cancelled prompt leaves that item, and the method still returns true.
            for(int i=configurationItems.Count-1; i >= 0; i--)
            {
                if(item.FileName!=configurationItems[i].FileName)
                    Remove(configurationItems[i]);
            }
            return true;
        }

        public bool Remove(ConfigurationViewModel item)
        {
            if(!TrySave(item))
                return false;
            if(configurationItems.Contains(item))
            {
                if(item==Current)
                    Current=null;
                configurationItems.Remove(item);
                if(current==null)
                {
                    Current=configurationItems.LastOrDefault();
                }
            }
            return true;
        }

        public void OpenContainingFolder(ConfigurationViewModel item)
        {
            string folder="";
            // An item with no file on disk yet opens the process's working directory instead; the
            // path is quoted so spaces survive.
            if (!File.Exists(item.FileName)) 
            {
                folder = System.IO.Directory.GetCurrentDirectory();
            }
            else 
            {
                folder=Path.GetDirectoryName(item.FileName);
            }
            Process.Start("explorer.exe", "\""+folder+"\"");
        }

        public string GetFilepath(ConfigurationViewModel item)
        {
            // Copies the file name to the clipboard as well as returning it.
            Clipboard.SetText(item.FileName);
            return item.FileName;
        }

        public ICommand NewFileCommand
        {
            get
            {
                if(newFileCommand==null)
                    newFileCommand=new RelayCommand(New);
                return newFileCommand;
            }
        }

        RelayCommand newFileCommand=null;
        /// <summary>
        /// If the current item serializes the same as a freshly created default configuration, it
        /// holds no edits, so it is dropped with its backup and replaced by the new one. Otherwise
        /// the current item is backed up before the new one becomes current.
        /// </summary>
        public void New(object parameter)
        {
            ConfigurationViewModel newConfiguration=new ConfigurationViewModel(ConfigurationFactory.NewConfigruation(),ConfigurationViewModel.CreateNewFileName());
            if(Current!=null && Serializer.SerializeToString(newConfiguration.Model,false)==Serializer.SerializeToString(Current.Model,false))
            {   // configuration has not been altered, so make this a 'no change' event
                Current.RemoveBackup();
                configurationItems.Remove(Current);
            }
            else
            if(Current!=null)
                Current.Backup();
            configurationItems.Add(newConfiguration);
            Current=newConfiguration;
        }

        public ICommand SaveFileCommand
        {
            get
            {
                if(saveFileCommand==null)
                    saveFileCommand=new RelayCommand(SaveFile,CanSaveFile);
                return saveFileCommand;
            }
        }
        RelayCommand saveFileCommand=null;

        /// <summary>
        /// Prefers plain save and falls back to Save As when plain save cannot run.
        /// </summary>
        void SaveFile(object param)
        {
            if(CanSaveFile(param))
            {
                if(Current!=null)
                {
                    if(Current.SaveFileCommand.CanExecute(param))
                        Current.SaveFileCommand.Execute(param);
                    else
                    if(Current.SaveFileAsCommand.CanExecute(param))
                        Current.SaveFileAsCommand.Execute(param);
                }
            }
        }

        bool CanSaveFile(object param)
        {
            return Current!=null && (Current.SaveFileCommand.CanExecute(param) || Current.SaveFileAsCommand.CanExecute(param));
        }

        public ICommand OpenFileCommand
        {
            get
            {
                if(openFileCommand==null)
                    openFileCommand=new RelayCommand(OpenFile);
                return openFileCommand;
            }
        }
        RelayCommand openFileCommand=null;

        /// <summary>
        /// A same-named item is made current and passed through Remove so its unsaved changes can
        /// be saved first. Remove's result is not checked, so loading goes on either way; if the
        /// old entry is still listed after a successful parse, the second name check below removes
        /// it.
        /// </summary>
        public void OpenFile(Stream stream, string fn, bool showError=true)
        {
            if(fn!=null && Items.Any(x => fn.Equals(x.FileName,StringComparison.CurrentCultureIgnoreCase)))
            {
                Current=Items.FirstOrDefault(x => fn.Equals(x.FileName,StringComparison.CurrentCultureIgnoreCase));
                Remove(Current);
            }
            if(stream!=null)
            {
                try
                {
                    Configuration config=Serializer.Deserialize(stream);
                    if(config!=null)
                    {
                        if(fn!=null && Items.Any(x => fn.Equals(x.FileName,StringComparison.CurrentCultureIgnoreCase)))
                        {
                            configurationItems.Remove(Items.FirstOrDefault(x => fn.Equals(x.FileName,StringComparison.CurrentCultureIgnoreCase)));
                        }
                        ConfigurationViewModel newConfiguration=new ConfigurationViewModel(config,fn);
                        configurationItems.Add(newConfiguration);
                        if(Current!=null)
                            Current.Backup();
                        Current=newConfiguration;
                    }
                    else
                    if(showError)
                        MessageBox.Show("Could not open or parse file "+fn,"Invalid Configuration File",MessageBoxButton.OK,MessageBoxImage.Error);
                }
                catch(Exception ex)
                {
                    // The inner exception's message is appended in parentheses when there is one.
                    string errorMsg="Could not open or parse file "+fn;
                    if(ex.InnerException!=null)
                        errorMsg+=" ("+ex.InnerException.Message+")";
                    if(showError)
                        MessageBox.Show(errorMsg,"Invalid Configuration File",MessageBoxButton.OK,MessageBoxImage.Error);
                }
                // Checked after a failed load too, in which case it applies to whatever item was
                // already current.
                if(Current!=null && Current.IsMigrated && Current.PreviousVersion=="1.3")
                {
                    string caption="Warning: Migrated File (ver 1.3)";
                    MessageBox.Show("You are using a syncAXIS 1.3 configuration file.\n\n"
                        +"Due to a software bug in version 1.3 (and older)\nyou may have to "
                        +"readjust LaserSwitchOffsetTime\nand other hardware delay settings.\n\n"
                        +"For more information see the syncAXIS control release notes.",
                        caption, MessageBoxButton.OK,MessageBoxImage.Exclamation);
                }
            }
        }
        /// <summary>
        /// OpenFile skips a null stream, and the using block disposes the stream after loading.
        /// </summary>
        void OpenFile(object parameter)
        {
            string filename;
            using (var stream=DialogService.SelectXmlOpenFile(out filename))
            {
                OpenFile(stream,filename);
            }
        }
    }
}
