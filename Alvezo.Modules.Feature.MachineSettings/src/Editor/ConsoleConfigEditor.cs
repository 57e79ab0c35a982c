/*
 * Loads base and machine settings from the service, merges them by key through
 * ConfigurationComparer into a sorted list of editable entries, and then runs a loop that draws
 * the whole screen, reads one key and dispatches it. Rendering builds each frame in one
 * StringBuilder using ANSI color sequences and writes it from the top-left corner. Edits and
 * resets only change in-memory entries and flags. Ctrl+W collects the overrides into a dictionary
 * and passes it to the service, and exit asks to save when flags or _hasChanges show pending
 * changes. Run must be called to load values before anything is drawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using Alvezo.Modules.Feature.MachineSettings.Services;
using Alvezo.Modules.Feature.MachineSettings.Configuration;

namespace Alvezo.Modules.Feature.MachineSettings.Editor;

/// <summary>
/// Console-based configuration editor for machine settings.
/// Provides a user-friendly interface to view and edit appsettings.json values.
/// Uses ANSI escape sequences for colored output.
/// </summary>
public class ConsoleConfigEditor
{
    // Windows Console API for enabling ANSI/VT100 processing
    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern bool SetConsoleMode(IntPtr hConsoleHandle, int mode);

    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern bool GetConsoleMode(IntPtr hConsoleHandle, out int mode);

    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern IntPtr GetStdHandle(int nStdHandle);

    /// <summary>
    /// Source of base values, machine values and file paths, and the receiver of the saved
    /// overrides.
    /// </summary>
    private readonly MachineSettingsService _service;
    /// <summary>
    /// One entry per merged key, in GetAllValues order, which sorts keys ordinally. _selectedIndex
    /// and _scrollOffset are positions in this list, and LoadValues rebuilds it.
    /// </summary>
    private readonly List<EditableConfigValue> _values;
    /// <summary>
    /// Machine values as loaded, keyed case-insensitively and refilled on every LoadValues call.
    /// </summary>
    private readonly Dictionary<string, string?> _originalMachineValues;
    private readonly StringBuilder _screenBuffer = new();
    /// <summary>
    /// _selectedIndex is the highlighted entry and _scrollOffset the first entry drawn; BuildList
    /// moves the offset so the selection stays within the visible rows.
    /// </summary>
    private int _selectedIndex;
    private int _scrollOffset;
    /// <summary>
    /// Set by an applied edit or any reset, and cleared only by SaveChanges; the footer and
    /// ConfirmExit also check the per-entry flags.
    /// </summary>
    private bool _hasChanges;
    private EditorMode _mode;

    // Color scheme
    private const ConsoleColor ColorDefault = ConsoleColor.Gray;
    private const ConsoleColor ColorChanged = ConsoleColor.Yellow;
    private const ConsoleColor ColorNew = ConsoleColor.Green;
    private const ConsoleColor ColorSelected = ConsoleColor.Cyan;
    private const ConsoleColor ColorHeader = ConsoleColor.White;
    private const ConsoleColor ColorHelp = ConsoleColor.DarkGray;
    private const ConsoleColor ColorValue = ConsoleColor.White;
    private const ConsoleColor ColorKey = ConsoleColor.Gray;

    // ANSI escape sequences - with explicit colors for maximum visibility
    private const string AnsiReset = "\x1b[0m";
    private const string AnsiGray = "\x1b[37m";           // Light gray
    private const string AnsiYellow = "\x1b[93m";         // Bright yellow
    private const string AnsiGreen = "\x1b[92m";          // Bright green
    private const string AnsiCyan = "\x1b[96m";           // Bright cyan
    private const string AnsiWhite = "\x1b[97m";          // Bright white
    private const string AnsiDarkGray = "\x1b[90m";       // Dark gray
    
    // Background colors for better visibility
    private const string AnsiBgBlack = "\x1b[40m";
    private const string AnsiBgDarkGray = "\x1b[100m";    // Dark gray background
    private const string AnsiBgDarkBlue = "\x1b[44m";     // Dark blue background

    /// <summary>
    /// Starts in Browse mode with the selection at the top; no values are read until Run calls
    /// LoadValues.
    /// </summary>
    public ConsoleConfigEditor(MachineSettingsService service)
    {
        _service = service;
        _values = new List<EditableConfigValue>();
        _originalMachineValues = new Dictionary<string, string?>(StringComparer.OrdinalIgnoreCase);
        _selectedIndex = 0;
        _scrollOffset = 0;
        _hasChanges = false;
        _mode = EditorMode.Browse;
    }

    /// <summary>
    /// Runs the console editor.
    /// </summary>
    public void Run()
    {
        // Enable Virtual Terminal Processing for ANSI escape sequences
        EnableVirtualTerminalProcessing();

        // Values must be loaded before the first Render, because the list, the footer count and
        // every key handler read _values.
        LoadValues();
        
        // Initial setup
        Console.Clear();
        Console.CursorVisible = false;
        
        // The finally block restores cursor visibility and console colors even when an exception
        // ends the loop.
        try
        {
            while (true)
            {
                Render();
                var key = Console.ReadKey(true);
                
                // HandleInput returns false only when exit is confirmed; every other key keeps the
                // loop running and triggers a full redraw.
                if (!HandleInput(key))
                {
                    break; // Exit requested via Ctrl+Q or Escape with confirm
                }
            }
        }
        finally
        {
            Console.CursorVisible = true;
            Console.ResetColor();
        }
    }

    /// <summary>
    /// Clears both collections first, so calling it again does not leave duplicate entries.
    /// </summary>
    private void LoadValues()
    {
        _values.Clear();
        _originalMachineValues.Clear();

        var baseValues = _service.GetBaseValues();
        var machineValues = _service.GetMachineValues();

        // Store original machine values for comparison
        foreach (var kvp in machineValues)
        {
            _originalMachineValues[kvp.Key] = kvp.Value;
        }

        // Create comparer to get all values with source info
        var comparer = new ConfigurationComparer(baseValues, machineValues);

        // Each entry starts with CurrentValue set to the effective value: a machine value "7" over
        // a base value "5" gives "7", and a key found only in base keeps its base value.
        foreach (var info in comparer.GetAllValues())
        {
            _values.Add(new EditableConfigValue
            {
                Key = info.Key,
                BaseValue = info.BaseValue,
                OriginalMachineValue = info.MachineValue,
                CurrentValue = info.EffectiveValue,
                IsEdited = false,
                IsMarkedForReset = false
            });
        }
    }

    /// <summary>
    /// The screen is not cleared between frames; each row is padded to full width, so the new frame
    /// covers the old text.
    /// </summary>
    private void Render()
    {
        _screenBuffer.Clear();
        var windowHeight = Console.WindowHeight;
        var windowWidth = Console.WindowWidth;
        
        // Calculate layout
        int headerHeight = 5;
        int footerHeight = 3;
        // A window 30 rows high leaves 30 - 5 - 3 = 22 list rows, and at least one row is kept
        // however small the window is.
        int listHeight = Math.Max(1, windowHeight - headerHeight - footerHeight);

        // Build header
        BuildHeader(windowWidth);

        // Build list
        BuildList(listHeight, windowWidth);

        // Build footer
        BuildFooter(windowWidth, windowHeight);

        // Output with cursor control
        Console.SetCursorPosition(0, 0);
        Console.Write(_screenBuffer.ToString());
    }

    private void BuildHeader(int width)
    {
        // Title with background
        string title = " Configuration Editor - Machine Settings ";
        // With width 80 and the 41-character title, each side gets (80 - 41) / 2 = 19 spaces,
        // giving 79 characters, which is cut or padded to width - 1.
        string padding = new string(' ', Math.Max(0, (width - title.Length) / 2));
        string titlePadded = (padding + title + padding).PadRight(width - 1).Substring(0, width - 1);
        _screenBuffer.Append(AnsiBgDarkBlue);
        _screenBuffer.Append(AnsiWhite);
        _screenBuffer.AppendLine(titlePadded);
        _screenBuffer.Append(AnsiReset);
        
        // Paths
        var paths = _service.Paths;
        _screenBuffer.Append(AnsiDarkGray);
        // The limits subtract the label length plus one: " Base: " is 7 characters, so the path
        // gets width - 8.
        _screenBuffer.AppendLine((" Base: " + TruncatePath(paths.OriginalAppSettingsPath, width - 8)).PadRight(width - 1));
        _screenBuffer.AppendLine((" Machine: " + TruncatePath(paths.MachineSettingsFilePath, width - 11)).PadRight(width - 1));
        _screenBuffer.Append(AnsiReset);
        
        // Separator
        _screenBuffer.Append(AnsiWhite);
        // The column widths 40, 30 and 15 match those used by BuildValueLine, so the headings sit
        // above the values.
        _screenBuffer.AppendLine($" {"Key",-40} {"Value",-30} {"Status",-15}".PadRight(width - 1).Substring(0, width - 1));
        _screenBuffer.Append(AnsiReset);
        
        _screenBuffer.Append(AnsiGray);
        _screenBuffer.AppendLine(new string('─', width - 1));
        _screenBuffer.Append(AnsiReset);
    }

    /// <summary>
    /// If listHeight is 10 and the selection moves to 15 while the offset is 0, the offset becomes
    /// 15 - 10 + 1 = 6, so rows 6 to 15 are shown.
    /// </summary>
    private void BuildList(int listHeight, int width)
    {
        // Adjust scroll offset
        if (_selectedIndex < _scrollOffset)
            _scrollOffset = _selectedIndex;
        else if (_selectedIndex >= _scrollOffset + listHeight)
            _scrollOffset = _selectedIndex - listHeight + 1;

        // The offset is clamped to the range 0 to Count - listHeight; with 12 entries and 10 rows
        // it can be at most 2, so the list never scrolls past its last entry.
        _scrollOffset = Math.Max(0, Math.Min(_scrollOffset, Math.Max(0, _values.Count - listHeight)));

        for (int i = 0; i < listHeight; i++)
        {
            int valueIndex = _scrollOffset + i;
            
            if (valueIndex < _values.Count)
            {
                var value = _values[valueIndex];
                bool isSelected = valueIndex == _selectedIndex;
                
                BuildValueLine(value, isSelected, width);
            }
            else
            {
                // Rows past the last entry are blanked so text from a longer earlier frame does
                // not stay visible.
                _screenBuffer.AppendLine(new string(' ', width - 1));
            }
        }
    }

    private void BuildValueLine(EditableConfigValue value, bool isSelected, int width)
    {
        // Determine color and background
        var source = value.GetDisplaySource();
        
        // A selected row is always cyan on dark gray, whatever its source. Other rows are yellow
        // for overrides, green for new keys and gray for the rest.
        if (isSelected)
        {
            _screenBuffer.Append(AnsiBgDarkGray);
            _screenBuffer.Append(AnsiCyan);
        }
        else
        {
            _screenBuffer.Append(AnsiBgBlack);
            var color = source switch
            {
                ConfigurationSource.MachineOverride => AnsiYellow,
                ConfigurationSource.MachineNew => AnsiGreen,
                _ => AnsiGray
            };
            _screenBuffer.Append(color);
        }

        // Status indicator
        string status = source switch
        {
            ConfigurationSource.MachineOverride => "[CHANGED]",
            ConfigurationSource.MachineNew => "[NEW]",
            ConfigurationSource.MachineUnchanged => "[override]",
            _ => ""
        };
        
        // Mark for reset
        if (value.IsMarkedForReset)
            status = "[RESET]";
        // Status labels take precedence in this order: [EDITED], then [RESET], then the label
        // chosen from the source.
        if (value.IsEdited)
            status = "[EDITED]";

        // Build the line
        string key = TruncateString(value.Key, 40);
        // Keys are cut to 40 characters and values to 30, so each field fits its column.
        string displayValue = TruncateString(value.DisplayValue, 30);
        
        string line = $" {key,-40} {displayValue,-30} {status,-15}";
        // Every row is cut or padded to width - 1, one column short of the window width.
        _screenBuffer.Append(line.PadRight(width - 1).Substring(0, width - 1));
        _screenBuffer.Append(AnsiReset);
        _screenBuffer.AppendLine();
    }

    private void BuildFooter(int width, int height)
    {
        _screenBuffer.Append(AnsiDarkGray);
        _screenBuffer.AppendLine(new string('─', width - 1));
        _screenBuffer.Append(AnsiReset);
        
        // Count changes
        int changedCount = _values.Count(v => v.IsEdited || v.IsMarkedForReset);
        // The count covers only entries that are edited or marked for reset. The unsaved-changes
        // text can still appear with a count of 0 after a reset that marked nothing, because
        // _hasChanges is set.
        string statusText = _hasChanges || changedCount > 0
            ? $" * Unsaved changes ({changedCount} modified)"
            : " No changes";
            
        _screenBuffer.Append(AnsiDarkGray);
        _screenBuffer.AppendLine(statusText.PadRight(width - 1));
        _screenBuffer.Append(AnsiReset);
        
        // Commands
        _screenBuffer.Append(AnsiBgDarkBlue);
        _screenBuffer.Append(AnsiWhite);
        string commands = " ↑↓:Navigate  Enter:Edit  R:Reset  Ctrl+W:Save  Ctrl+Q/Esc:Exit  ?:Help ";
        // The command bar is the last row and is appended with no line break after it.
        _screenBuffer.Append(commands.PadRight(width - 1).Substring(0, width - 1));
        _screenBuffer.Append(AnsiReset);
    }

    private bool HandleInput(ConsoleKeyInfo key)
    {
        // Any mode without its own handler returns true, so the loop keeps running.
        switch (_mode)
        {
            case EditorMode.Browse:
                return HandleBrowseInput(key);
            case EditorMode.Edit:
                return HandleEditInput(key);
            default:
                return true;
        }
    }

    /// <summary>
    /// Returns false only through ConfirmExit; every other key updates state and returns true.
    /// </summary>
    private bool HandleBrowseInput(ConsoleKeyInfo key)
    {
        switch (key.Key)
        {
            case ConsoleKey.UpArrow:
                if (_selectedIndex > 0) _selectedIndex--;
                break;
                
            case ConsoleKey.DownArrow:
                if (_selectedIndex < _values.Count - 1) _selectedIndex++;
                break;
                
            case ConsoleKey.PageUp:
                _selectedIndex = Math.Max(0, _selectedIndex - 10);
                break;
                
            case ConsoleKey.PageDown:
                _selectedIndex = Math.Min(_values.Count - 1, _selectedIndex + 10);
                break;
                
            case ConsoleKey.Home:
                _selectedIndex = 0;
                break;
                
            case ConsoleKey.End:
                // With an empty list this sets the index to -1; StartEdit and ResetValue both
                // check the range before using it.
                _selectedIndex = _values.Count - 1;
                break;
                
            case ConsoleKey.Enter:
                StartEdit();
                break;
                
            // R resets regardless of modifier keys, while W and Q act only with Control held.
            case ConsoleKey.R:
                ResetValue();
                break;
                
            case ConsoleKey.W:
                if (key.Modifiers.HasFlag(ConsoleModifiers.Control))
                    SaveChanges();
                break;
                
            case ConsoleKey.Q:
                if (key.Modifiers.HasFlag(ConsoleModifiers.Control))
                    return ConfirmExit();
                break;
                
            case ConsoleKey.Escape:
                return ConfirmExit();
                
            // The '?' key is read as the '/' key with Shift held.
            case ConsoleKey.Oem2: // '/' with Shift = '?'
                if (key.Modifiers.HasFlag(ConsoleModifiers.Shift))
                    ShowHelp();
                break;
        }

        return true;
    }

    private bool HandleEditInput(ConsoleKeyInfo key)
    {
        // Edit mode handles its own input in the StartEdit method
        return true;
    }

    /// <summary>
    /// Draws its prompt over the bottom rows and reads input itself, outside the main loop; the
    /// next Render redraws those rows.
    /// </summary>
    private void StartEdit()
    {
        if (_selectedIndex < 0 || _selectedIndex >= _values.Count) return;
        
        var value = _values[_selectedIndex];
        
        Console.CursorVisible = true;
        // The prompt uses the three rows above the last one, which overlap the footer and the
        // final list rows.
        Console.SetCursorPosition(0, Console.WindowHeight - 4);
        Console.ForegroundColor = ConsoleColor.White;
        Console.Write($"Edit value for: {value.Key}");
        Console.ResetColor();
        Console.SetCursorPosition(0, Console.WindowHeight - 3);
        Console.Write($"Current: {value.DisplayValue}");
        Console.SetCursorPosition(0, Console.WindowHeight - 2);
        Console.Write("New value (Enter to confirm, Esc to cancel): ");
        
        // The input line starts filled with the current value, or empty when it is null.
        var input = ReadLineWithCancel(value.CurrentValue ?? "");
        
        Console.CursorVisible = false;
        
        // Apply if not cancelled
        if (input != null && input != value.CurrentValue)
        {
            // Changes apply only when the input was not cancelled and differs from the current
            // value. An applied edit clears any pending reset on that entry.
            value.CurrentValue = input;
            value.IsEdited = true;
            value.IsMarkedForReset = false;
            _hasChanges = true;
        }
        
        _mode = EditorMode.Browse;
    }

    /// <summary>
    /// Keeps a text buffer and a cursor index in step with the screen cursor. Returns the text on
    /// Enter, or null on Escape.
    /// </summary>
    private string? ReadLineWithCancel(string defaultValue)
    {
        var result = new StringBuilder(defaultValue);
        int cursorPos = result.Length;
        
        Console.Write(defaultValue);
        
        while (true)
        {
            var key = Console.ReadKey(true);
            
            switch (key.Key)
            {
                case ConsoleKey.Enter:
                    Console.WriteLine();
                    return result.ToString();
                    
                case ConsoleKey.Escape:
                    return null; // Cancel
                    
                case ConsoleKey.Backspace:
                    if (cursorPos > 0)
                    {
                        result.Remove(cursorPos - 1, 1);
                        cursorPos--;
                        // Moves back one cell, overwrites it with a space, and moves back again.
                        Console.Write("\b \b");
                    }
                    break;
                    
                case ConsoleKey.Delete:
                    if (cursorPos < result.Length)
                    {
                        result.Remove(cursorPos, 1);
                        var line = result.ToString();
                        // After a deletion, the text from the line start is written again and the
                        // cursor is put back at the same index.
                        RedrawLine(line, cursorPos);
                    }
                    break;
                    
                case ConsoleKey.LeftArrow:
                    if (cursorPos > 0)
                    {
                        cursorPos--;
                        MoveCursor(-1);
                    }
                    break;
                    
                case ConsoleKey.RightArrow:
                    if (cursorPos < result.Length)
                    {
                        cursorPos++;
                        MoveCursor(1);
                    }
                    break;
                    
                case ConsoleKey.Home:
                    // Moves the screen cursor back by the current index, which places it at the
                    // first character of the input.
                    MoveCursor(-cursorPos);
                    cursorPos = 0;
                    break;
                    
                case ConsoleKey.End:
                    MoveCursor(result.Length - cursorPos);
                    cursorPos = result.Length;
                    break;
                    
                default:
                    if (!char.IsControl(key.KeyChar))
                    {
                        // The character is inserted at the cursor index and echoed. When it lands
                        // before the end, RedrawLine writes the line again so the shifted tail
                        // shows.
                        result.Insert(cursorPos, key.KeyChar);
                        cursorPos++;
                        Console.Write(key.KeyChar);
                        
                        // If not at end, redraw the rest
                        if (cursorPos < result.Length)
                        {
                            RedrawLine(result.ToString(), cursorPos);
                        }
                    }
                    break;
            }
        }
    }

    private static void MoveCursor(int delta)
    {
        // Treats the buffer as one long line: with BufferWidth 80 and the cursor at row 3, column
        // 2, a delta of -5 gives 3*80+2-5 = 237, which is column 77 of row 2.
        int pos = Console.CursorTop * Console.BufferWidth + Console.CursorLeft + delta;
        Console.SetCursorPosition(pos % Console.BufferWidth, pos / Console.BufferWidth);
    }

    private void RedrawLine(string text, int cursorPos)
    {
        // The line start is found by stepping back cursorPos cells from the screen cursor, across
        // row breaks when the text wraps; e.g. cursor at column 50 with index 5 gives column 45.
        MoveCursor(-cursorPos);
        Console.Write(text + " "); // Extra space to clear deleted chars
        // After writing the text and one space, the screen cursor is text.Length + 1 cells past
        // the line start. For length 10 at index 4, the move is 4 - 11 = -7, which lands on index
        // 4.
        MoveCursor(cursorPos - text.Length - 1);
    }

    private void ResetValue()
    {
        if (_selectedIndex < 0 || _selectedIndex >= _values.Count) return;
        
        var value = _values[_selectedIndex];
        
        // Only keys that have a base value can be reset; a key present only in machine settings is
        // left as it is.
        if (value.BaseValue != null)
        {
            value.CurrentValue = value.BaseValue;
            // The reset mark is set only when the key had a machine value. For a base-only key
            // that was merely edited, the reset just restores the base value and drops the edit.
            value.IsMarkedForReset = value.OriginalMachineValue != null;
            value.IsEdited = false;
            _hasChanges = true;
        }
    }

    /// <summary>
    /// Builds the override dictionary from the entries, passes it to the service, then marks the
    /// saved state as the new original.
    /// </summary>
    private void SaveChanges()
    {
        var updates = new Dictionary<string, string?>();
        
        foreach (var value in _values)
        {
            if (value.IsMarkedForReset)
            {
                // Don't add to updates - we want to remove from machine config
                continue;
            }
            
            // Include if edited or if it was an override that differs from base
            if (value.IsEdited || (value.OriginalMachineValue != null && !value.IsMarkedForReset))
            {
                // Edited entries and entries that had a machine value are included only when they
                // differ from base. An untouched override "7" over base "5" is kept, while one
                // edited back to "5" is left out.
                if (value.CurrentValue != value.BaseValue)
                {
                    updates[value.Key] = value.CurrentValue;
                }
            }
        }
        
        // Entries marked for reset are left out of the dictionary passed here.
        _service.SaveMachineSettings(updates);
        
        // Update original machine values to match saved state
        foreach (var value in _values)
        {
            if (value.IsEdited || value.IsMarkedForReset)
            {
                // A reset entry now has no original machine value; an edited entry takes the value
                // just saved.
                value.OriginalMachineValue = value.IsMarkedForReset ? null : value.CurrentValue;
                value.IsEdited = false;
                value.IsMarkedForReset = false;
            }
        }
        
        _hasChanges = false;
        // Shows the confirmation, which pauses the loop for 1.5 seconds before the next redraw.
        ShowMessage("Changes saved successfully!", ConsoleColor.Green);
    }

    /// <summary>
    /// Returns false to exit and true to keep running. With no pending changes it exits at once,
    /// without a prompt.
    /// </summary>
    private bool ConfirmExit()
    {
        bool hasUnsavedChanges = _hasChanges || _values.Any(v => v.IsEdited || v.IsMarkedForReset);
        
        if (!hasUnsavedChanges)
            return false; // Exit
        
        Console.SetCursorPosition(0, Console.WindowHeight - 4);
        Console.ForegroundColor = ConsoleColor.Yellow;
        Console.Write("You have unsaved changes. Save before exit? (Y/N/C)ancel: ");
        Console.ResetColor();
        
        while (true)
        {
            var key = Console.ReadKey(true);
            // Keys are compared upper-cased, so 'y', 'n' and 'c' work too. Any other key except
            // Escape is ignored and the loop waits again.
            switch (char.ToUpperInvariant(key.KeyChar))
            {
                case 'Y':
                    SaveChanges();
                    return false; // Exit
                case 'N':
                    return false; // Exit without saving
                case 'C':
                    return true; // Cancel exit
                default:
                    if (key.Key == ConsoleKey.Escape)
                        return true; // Cancel exit
                    break;
            }
        }
    }

    /// <summary>
    /// Clears the screen and blocks until a key is pressed. The main loop then redraws the editor
    /// from the top-left corner.
    /// </summary>
    private void ShowHelp()
    {
        Console.Clear();
        Console.ForegroundColor = ConsoleColor.White;
        Console.WriteLine("Configuration Editor Help");
        Console.WriteLine("═════════════════════════");
        Console.ResetColor();
        Console.WriteLine();
        Console.WriteLine("Navigation:");
        Console.WriteLine("  ↑/↓         Move selection up/down");
        Console.WriteLine("  Page Up/Down Move 10 items up/down");
        Console.WriteLine("  Home/End     Jump to first/last item");
        Console.WriteLine();
        Console.WriteLine("Editing:");
        Console.WriteLine("  Enter        Edit selected value");
        Console.WriteLine("  R            Reset value to default (removes from machine config)");
        Console.WriteLine();
        Console.WriteLine("File Operations:");
        Console.WriteLine("  Ctrl+W       Save changes");
        Console.WriteLine("  Ctrl+Q/Esc   Exit (will prompt to save if changes exist)");
        Console.WriteLine();
        Console.WriteLine("Color Legend:");
        Console.ForegroundColor = ConsoleColor.Gray;
        Console.WriteLine("  Gray         Default value (from base config)");
        Console.ForegroundColor = ConsoleColor.Yellow;
        Console.WriteLine("  Yellow       Changed value (differs from default)");
        Console.ForegroundColor = ConsoleColor.Green;
        Console.WriteLine("  Green        New value (only in machine config)");
        Console.ResetColor();
        Console.WriteLine();
        Console.WriteLine("Press any key to continue...");
        Console.ReadKey(true);
    }

    /// <summary>
    /// Pads the message to the full window width so shorter text covers whatever was on that row.
    /// </summary>
    private void ShowMessage(string message, ConsoleColor color)
    {
        Console.SetCursorPosition(0, Console.WindowHeight - 4);
        Console.ForegroundColor = color;
        Console.Write(message.PadRight(Console.WindowWidth));
        Console.ResetColor();
        // The pause keeps the message visible before the next Render writes over that row.
        System.Threading.Thread.Sleep(1500);
    }

    #region Virtual Terminal Processing

    /// <summary>
    /// Enables Virtual Terminal Processing on Windows Console for ANSI escape sequences.
    /// </summary>
    private static void EnableVirtualTerminalProcessing()
    {
        // Where kernel32.dll cannot be loaded, the P/Invoke throws and the empty catch lets Run
        // continue.
        try
        {
            // STD_OUTPUT_HANDLE and ENABLE_VIRTUAL_TERMINAL_PROCESSING are the documented Win32
            // values for the standard output handle and the VT processing mode flag.
            const int STD_OUTPUT_HANDLE = -11;
            const int ENABLE_VIRTUAL_TERMINAL_PROCESSING = 0x0004;

            var handle = GetStdHandle(STD_OUTPUT_HANDLE);
            if (GetConsoleMode(handle, out int mode))
            {
                // The flag is OR-ed into the current mode, so the console's other mode flags stay
                // as they were.
                SetConsoleMode(handle, mode | ENABLE_VIRTUAL_TERMINAL_PROCESSING);
            }
        }
        catch
        {
            // Ignore errors - fallback to non-ANSI display
        }
    }

    #endregion

    /// <summary>
    /// Keeps maxLength - 3 characters and appends "...": "abcdefghij" with a limit of 8 becomes
    /// "abcde...".
    /// </summary>
    private static string TruncateString(string value, int maxLength)
    {
        if (value.Length <= maxLength) return value;
        return value.Substring(0, maxLength - 3) + "...";
    }

    private static string TruncatePath(string path, int maxLength)
    {
        if (path.Length <= maxLength) return path;
        
        // Try to show beginning and end of path
        var parts = path.Split(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        // A path with at most one separator cannot be shortened to first and last parts, so it is
        // cut from the end instead.
        if (parts.Length <= 2) return TruncateString(path, maxLength);
        
        var first = parts[0] + Path.DirectorySeparatorChar;
        var last = parts[parts.Length - 1];
        var remaining = maxLength - first.Length - last.Length - 4;
        
        // The shortened form is first + "..." + separator + last, which is first.Length +
        // last.Length + 4 characters, so a positive remainder means it fits.
        if (remaining <= 0) return TruncateString(path, maxLength);
        
        // For example, "C:\Apps\Tool\bin\appsettings.json" becomes "C:\...\appsettings.json" on
        // Windows.
        return $"{first}...{Path.DirectorySeparatorChar}{last}";
    }

    /// <summary>
    /// Represents an editable configuration value with metadata.
    /// </summary>
    private class EditableConfigValue
    {
        public string Key { get; set; } = string.Empty;
        public string? BaseValue { get; set; }
        /// <summary>
        /// The machine value as loaded or as last saved, or null when the key has none.
        /// </summary>
        public string? OriginalMachineValue { get; set; }
        /// <summary>
        /// The value shown in the list and considered for saving; edits and resets change it.
        /// </summary>
        public string? CurrentValue { get; set; }
        public bool IsEdited { get; set; }
        public bool IsMarkedForReset { get; set; }

        /// <summary>
        /// True when the key had a machine value or has been edited in this session.
        /// </summary>
        public bool HasMachineOverride => OriginalMachineValue != null || IsEdited;
        /// <summary>
        /// Compares the current value with base, so an edit that differs from base counts as
        /// changed before it is saved.
        /// </summary>
        public bool IsChanged => CurrentValue != BaseValue && CurrentValue != null;
        public bool IsNew => BaseValue == null && CurrentValue != null;
        /// <summary>
        /// Falls back to base and then to "(null)", so a row always has text to show.
        /// </summary>
        public string DisplayValue => CurrentValue ?? BaseValue ?? "(null)";

        /// <summary>
        /// Checks are made in order, and the first match decides. With base "5", current "5" and an
        /// original machine value "5", the result is MachineUnchanged; with current "7", it is
        /// MachineOverride.
        /// </summary>
        public ConfigurationSource GetDisplaySource()
        {
            if (IsMarkedForReset)
                return ConfigurationSource.Base;
            
            if (IsNew)
                return ConfigurationSource.MachineNew;
            
            if (IsChanged)
                return ConfigurationSource.MachineOverride;
            
            if (HasMachineOverride)
                return ConfigurationSource.MachineUnchanged;
            
            return ConfigurationSource.Base;
        }
    }

    /// <summary>
    /// HandleInput has cases for Browse and Edit only; Filter goes to its default branch, which
    /// keeps the loop running.
    /// </summary>
    private enum EditorMode
    {
        Browse,
        Edit,
        Filter
    }
}
