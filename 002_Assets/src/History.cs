/*
 * Keeps entered commands for recall. The index counts back from the newest entry, with 0 meaning
 * not browsing. The text typed before browsing is saved and returned after stepping past either
 * end.
 */
using System.Collections.Generic;


internal class History {
    int index;

    string current;
    readonly List<string> history = new List<string>();
        
    public void Add(string command) {
        history.Add(command);
        index = 0;
    }
        
    public string Fetch(string current, bool increment) {
        if (index == 0) {
            this.current = current;
        }
        if (history.Count == 0) {
            return current;
        }
        index += increment ? -1 : 1;
        if (history.Count + index < 0 || history.Count + index > history.Count - 1) {
            index = 0;
            return this.current;
        }

        return history[history.Count + index];
    }
}
