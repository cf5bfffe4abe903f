/*
 * Describes groups of maps that share a set of textures and definitions, and switches the game
 * between groups as maps change. The catalog reads every group from a binary file and remembers
 * the name of the current group. When a map from a different group is entered, SetGroupFromMap
 * picks the loading caption, saves the players unless the switch came from a menu, and hands the
 * group to BackgroundTextureLoad. Load has to run first; until then the list is empty, so no map
 * matches any group.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;

namespace CharlieWin.loading.loadgroup
{
    /// <summary>
    /// A named group holding lists of map names, texture names and definition names.
    /// </summary>
    public class LoadGroup
    {
        public List<string> maps;
        public List<string> textures;
        public List<string> defs;
        public string name;

        public LoadGroup()
        {
            maps = new List<string>();
            textures = new List<string>();
            defs = new List<string>();
        }

        public void AddMap(string s)
        {
            maps.Add(s);
        }

        /// <summary>
        /// Uses an exact, case-sensitive match on the map name.
        /// </summary>
        public bool GetInGroup(string s)
        {
            return maps.Contains(s);
        }
        /// <summary>
        /// Record layout: the name, then a count followed by that many map names, then the same for
        /// textures and for definitions, all read as BinaryReader length-prefixed strings.
        /// </summary>
        internal void Read(BinaryReader reader)
        {
            name = reader.ReadString();
            int count = reader.ReadInt32();
            maps = new List<string>();
            for (int i = 0; i < count; i++)
            {
                string mapName = reader.ReadString();
                maps.Add(mapName);
            }
            count = reader.ReadInt32();
            textures = new List<string>();
            for (int i = 0; i < count; i++)
            {
                string texName = reader.ReadString();
                textures.Add(texName);
            }
            count = reader.ReadInt32();
            defs = new List<string>();
            for (int i = 0; i < count; i++)
            {
                string defName = reader.ReadString();
                defs.Add(defName);
            }
        }
    }
}

namespace CharlieWin.loading.loadgroup
{
    public class LoadGroupCatalog
    {
        private List<LoadGroup> loadGroups;
        /// <summary>
        /// Starts as null, so the first map found in any group always counts as a change of group.
        /// </summary>
        private string currentLoadGroup;

        public LoadGroupCatalog()
        {
            loadGroups = new List<LoadGroup>();
        }

        public void Read(BinaryReader reader)
        {
            // Replaces the whole list rather than appending to it; the file begins with a group
            // count, followed by the group records.
            int count = reader.ReadInt32();
            loadGroups = new List<LoadGroup>();
            for (int i = 0; i < count; i++)
            {
                LoadGroup l = new LoadGroup();
                l.Read(reader);
                loadGroups.Add(l);
            }
        }
        //hacky
        public bool GetGroupChange(string map)
        {
            foreach (LoadGroup load in loadGroups)
            {
                if (load.GetInGroup(map))
                {
                    if (load.name != currentLoadGroup)
                    {
                        return true;
                        
                    }
                }
            }
            return false;
        }

        public void SetGroupFromMap(string map)
        {
            SetGroupFromMap(map, false, false);
        }

        /// <summary>
        /// Does nothing if the map is in no group, or if its first matching group is already the
        /// current one.
        /// </summary>
        public void SetGroupFromMap(string map,bool white,bool menudriven = false)
        {
            foreach (LoadGroup load in loadGroups)
            {
                if (!load.GetInGroup(map))
                {
                    continue;
                }
                else
                {
                    if (load.name != currentLoadGroup)
                    {
                        currentLoadGroup = load.name;
                        // Street and every unlisted group use the loitering caption; only Bar uses
                        // the bar caption.
                        switch (load.name)
                        {
                            case "Street":
                                BackgroundTextureLoad.loadStr = new StringBuilder(CharlieText.loitering);
                                break;

                            case "Bar":
                                BackgroundTextureLoad.loadStr = new StringBuilder(CharlieText.bartime);
                                break;

                            default:
                                BackgroundTextureLoad.loadStr = new StringBuilder(CharlieText.loitering);
                                break;
                        }
                        // Players are written only when the switch is not menu-driven, while post
                        // screens are reset in both cases; the background load starts last.
                        if (!menudriven)
                        {
                            Game1.player.WritePlayers();
                        }
                        Game1.player.ResetPostScreens();
                        BackgroundTextureLoad.Load(load, white);
                    }
                    break;
                }
            }
        }

        internal void AddGroup()
        {
            LoadGroup l = new LoadGroup();
            l.name = "New Group";
            loadGroups.Add(l);
        }

        /// <summary>
        /// Returns null for an ID past the end; a negative ID still throws from the list indexer.
        /// </summary>
        public LoadGroup GetLoadGroup(int ID)
        {
            if (ID < loadGroups.Count)
            {
                return loadGroups[ID];
            }
            return null;
        }

        public int GetLoadGroupCount()
        {
            return loadGroups.Count;
        }


        internal void Load()
        {
            // Loader.Load calls this during startup, which gives the catalog its groups before any
            // map switch.
            BinaryReader reader = new BinaryReader(File.Open("loading/loadgroup/master.zgx", FileMode.Open, FileAccess.Read));
            Read(reader);
            reader.Close();
        }

        
    }
}
