/*
 * Shows a small dialog for picking a font size, a font style and a color from a palette of
 * buttons, closed with an OK button. The size and style handlers each rebuild the stored font and
 * keep the other part. Color picks update a separate stored color. Picking a palette button sets
 * the color list's index, which runs the selection handler that parses the button's Tag and paints
 * the swatch. The preview box is hidden while the drop-down is open and shown again on a pick or
 * on loss of focus.
 */
using System;
using CPF;
using CPF.Controls;
using CPF.Drawing;
using CPF.Input;

internal class FontColorDialog : Window
{
    /// <summary>
    /// Size 12 regular matches the size list's start index 5, which the size handler maps to 12,
    /// and the style list's start index 0, which maps to Regular.
    /// </summary>
    private Font selectedFont = new Font(Res(812), 12f, FontStyles.Regular);
    /// <summary>
    /// Red matches the swatch's starting background and changes only when a color handler runs.
    /// </summary>
    private System.Drawing.Color selectedColor = System.Drawing.Color.Red;
    /// <summary>
    /// These four are set by name lookup at the end of InitializeComponent, and only outside design
    /// mode; every handler below assumes that lookup ran.
    /// </summary>
    private ComboBox colorComboBox;
    private Border colorPreviewBorder;
    private Border colorSwatch;
    private Button okButton;

    internal Font GetSelectedFont()
    {
        // This returns the value set by the last size or style handler, or the initially shown
        // size and style if neither has run.
        return selectedFont;
    }

    internal System.Drawing.Color GetSelectedColor()
    {
        return selectedColor;
    }

    private static string Res(int id)
    {
        return ResourceStrings.StringTable.jocHkRfkPeS(id);
    }

    /// <summary>
    /// Controls given a Name and PresenterFor = this are the ones found by name afterwards, so a
    /// renamed id must change in both places.
    /// </summary>
    protected override void InitializeComponent()
    {
        IsAntiAlias = true;
        CommandContext = this;
        Width = 280;
        Height = 230;
        Title = Res(8042);

        Children.Add(new WindowFrame(this, new Grid
        {
            Size = SizeField.Fill,
            Children =
            {
                new Grid
                {
                    Background = Color.White,
                    Size = SizeField.Fill,
                    Children =
                    {
                        new Grid
                        {
                            Height = 180,
                            Width = Res(1040),
                            MarginBottom = 0,
                            Background = Color.White,
                            Children =
                            {
                                new StackPanel
                                {
                                    MarginLeft = 20,
                                    MarginTop = 10,
                                    Orientation = Orientation.Horizontal,
                                    Children =
                                    {
                                        new TextBlock { Text = Res(8056) },
                                        new ComboBox
                                        {
                                            MarginLeft = 10,
                                            Width = 100,
                                            Height = 26,
                                            SelectedIndex = 5,
                                            Items =
                                            {
                                                Res(8070),
                                                Res(8078),
                                                Res(8088),
                                                Res(8096),
                                                Res(8106),
                                                Res(8114),
                                                Res(8124),
                                                Res(8132),
                                                Res(8140),
                                                Res(8150),
                                                Res(8158),
                                                Res(8168),
                                                Res(8176),
                                                Res(8186),
                                                Res(8194),
                                                Res(8202),
                                            },
                                            Commands =
                                            {
                                                { Res(8212), (s, e) => FontSizeComboBox_SelectionChanged(s, (EventArgs)e) }
                                            }
                                        }
                                    }
                                },
                                new StackPanel
                                {
                                    MarginLeft = 20,
                                    MarginTop = 60,
                                    Orientation = Orientation.Horizontal,
                                    Children =
                                    {
                                        new TextBlock { Text = Res(8248) },
                                        new Grid
                                        {
                                            Children =
                                            {
                                                new ComboBox
                                                {
                                                    MarginLeft = 10,
                                                    Width = 100,
                                                    Height = 26,
                                                    SelectedIndex = 3,
                                                    Name = Res(8262),
                                                    PresenterFor = this,
                                                    Items =
                                                    {
                                                        new Button
                                                        {
                                                            Classes = Res(5642),
                                                            Width = 50,
                                                            Height = 25,
                                                            MarginLeft = 7,
                                                            Tag = Res(8282),
                                                            MarginBottom = 4,
                                                            ToolTip = Res(5670),
                                                            MarginTop = 1,
                                                            Commands =
                                                            {
                                                                { Res(8300), (s, e) => ColorButton_MouseDown(s, (MouseButtonEventArgs)e) }
                                                            }
                                                        },
                                                        new Button
                                                        {
                                                            Classes = Res(5676),
                                                            Width = 50,
                                                            Height = 25,
                                                            MarginLeft = 7,
                                                            MarginBottom = 4,
                                                            ToolTip = Res(5704),
                                                            Tag = Res(8318),
                                                            Commands =
                                                            {
                                                                { Res(8300), (s, e) => ColorButton_MouseDown(s, (MouseButtonEventArgs)e) }
                                                            }
                                                        },
                                                        new Button
                                                        {
                                                            Classes = Res(5710),
                                                            Width = 50,
                                                            Height = 25,
                                                            MarginLeft = 7,
                                                            MarginBottom = 4,
                                                            ToolTip = Res(5738),
                                                            Tag = Res(8336),
                                                            Commands =
                                                            {
                                                                { Res(8300), (s, e) => ColorButton_MouseDown(s, (MouseButtonEventArgs)e) }
                                                            }
                                                        },
                                                        new Button
                                                        {
                                                            Classes = Res(5744),
                                                            Width = 50,
                                                            Height = 25,
                                                            MarginLeft = 7,
                                                            MarginBottom = 4,
                                                            ToolTip = Res(5772),
                                                            Tag = Res(8354),
                                                            Commands =
                                                            {
                                                                { Res(8300), (s, e) => ColorButton_MouseDown(s, (MouseButtonEventArgs)e) }
                                                            }
                                                        },
                                                        new Button
                                                        {
                                                            Classes = Res(5778),
                                                            Width = 50,
                                                            Height = 25,
                                                            MarginLeft = 7,
                                                            MarginBottom = 4,
                                                            ToolTip = Res(5806),
                                                            Tag = Res(8372),
                                                            Commands =
                                                            {
                                                                { Res(8300), (s, e) => ColorButton_MouseDown(s, (MouseButtonEventArgs)e) }
                                                            }
                                                        },
                                                        new Button
                                                        {
                                                            Classes = Res(5812),
                                                            Width = 50,
                                                            Height = 25,
                                                            MarginLeft = 7,
                                                            MarginBottom = 4,
                                                            ToolTip = Res(5840),
                                                            Tag = Res(8390),
                                                            Commands =
                                                            {
                                                                { Res(8300), (s, e) => ColorButton_MouseDown(s, (MouseButtonEventArgs)e) }
                                                            }
                                                        },
                                                        new Button
                                                        {
                                                            Classes = Res(5846),
                                                            Width = 50,
                                                            Height = 25,
                                                            MarginLeft = 7,
                                                            MarginBottom = 4,
                                                            ToolTip = Res(5874),
                                                            Tag = Res(8408),
                                                            Commands =
                                                            {
                                                                { Res(8300), (s, e) => ColorButton_MouseDown(s, (MouseButtonEventArgs)e) }
                                                            }
                                                        },
                                                        new Button
                                                        {
                                                            Classes = Res(5880),
                                                            Width = 50,
                                                            Height = 25,
                                                            MarginLeft = 7,
                                                            MarginBottom = 4,
                                                            ToolTip = Res(5908),
                                                            Tag = Res(8426),
                                                            Commands =
                                                            {
                                                                { Res(8300), (s, e) => ColorButton_MouseDown(s, (MouseButtonEventArgs)e) }
                                                            }
                                                        },
                                                        new Button
                                                        {
                                                            Classes = Res(5914),
                                                            Width = 50,
                                                            Height = 25,
                                                            MarginLeft = 7,
                                                            MarginBottom = 4,
                                                            ToolTip = Res(5942),
                                                            Tag = Res(8444),
                                                            Commands =
                                                            {
                                                                { Res(8300), (s, e) => ColorButton_MouseDown(s, (MouseButtonEventArgs)e) }
                                                            }
                                                        },
                                                        new Button
                                                        {
                                                            Classes = Res(5948),
                                                            Width = 50,
                                                            Height = 25,
                                                            MarginLeft = 7,
                                                            MarginBottom = 4,
                                                            ToolTip = Res(5976),
                                                            Tag = Res(8462),
                                                            Commands =
                                                            {
                                                                { Res(8300), (s, e) => ColorButton_MouseDown(s, (MouseButtonEventArgs)e) }
                                                            }
                                                        },
                                                        new Button
                                                        {
                                                            Classes = Res(5984),
                                                            Width = 50,
                                                            Height = 25,
                                                            MarginLeft = 7,
                                                            MarginBottom = 4,
                                                            ToolTip = Res(6012),
                                                            Tag = Res(8480),
                                                            Commands =
                                                            {
                                                                { Res(8300), (s, e) => ColorButton_MouseDown(s, (MouseButtonEventArgs)e) }
                                                            }
                                                        },
                                                        new Button
                                                        {
                                                            Classes = Res(6018),
                                                            Width = 50,
                                                            Height = 25,
                                                            MarginLeft = 7,
                                                            MarginBottom = 4,
                                                            ToolTip = Res(6046),
                                                            Tag = Res(8498),
                                                            Commands =
                                                            {
                                                                { Res(8300), (s, e) => ColorButton_MouseDown(s, (MouseButtonEventArgs)e) }
                                                            }
                                                        },
                                                        new Button
                                                        {
                                                            Classes = Res(6054),
                                                            Width = 50,
                                                            Height = 25,
                                                            MarginLeft = 7,
                                                            MarginBottom = 4,
                                                            Tag = Res(8516),
                                                            ToolTip = Res(6082),
                                                            Commands =
                                                            {
                                                                { Res(8300), (s, e) => ColorButton_MouseDown(s, (MouseButtonEventArgs)e) }
                                                            }
                                                        },
                                                        new Button
                                                        {
                                                            Classes = Res(6090),
                                                            Width = 50,
                                                            Height = 25,
                                                            MarginLeft = 7,
                                                            MarginBottom = 4,
                                                            ToolTip = Res(6118),
                                                            Tag = Res(8534),
                                                            Commands =
                                                            {
                                                                { Res(8300), (s, e) => ColorButton_MouseDown(s, (MouseButtonEventArgs)e) }
                                                            }
                                                        },
                                                        new Button
                                                        {
                                                            Classes = Res(6126),
                                                            Width = 50,
                                                            Height = 25,
                                                            MarginLeft = 7,
                                                            MarginBottom = 4,
                                                            ToolTip = Res(6154),
                                                            Tag = Res(8552),
                                                            Commands =
                                                            {
                                                                { Res(8300), (s, e) => ColorButton_MouseDown(s, (MouseButtonEventArgs)e) }
                                                            }
                                                        },
                                                    },
                                                    Commands =
                                                    {
                                                        { Res(8212), (s, e) => ColorComboBox_ValueChanged(s, (EventArgs)e) }
                                                    }
                                                },
                                                new Border
                                                {
                                                    BorderFill = Res(8570),
                                                    BorderThickness = Res(1430),
                                                    BorderType = BorderType.BorderThickness,
                                                    CornerRadius = Res(3906),
                                                    Width = 100,
                                                    Height = 27,
                                                    MarginLeft = 10,
                                                    Background = Color.White,
                                                    Name = Res(8588),
                                                    PresenterFor = this,
                                                    Child = new Grid
                                                    {
                                                        Size = SizeField.Fill,
                                                        Children =
                                                        {
                                                            new Border
                                                            {
                                                                IsAntiAlias = true,
                                                                Name = Res(8620),
                                                                PresenterFor = this,
                                                                CornerRadius = Res(8640),
                                                                Background = Color.Red,
                                                                BorderType = BorderType.BorderThickness,
                                                                Width = 40,
                                                                Height = 20,
                                                                MarginLeft = 3,
                                                            },
                                                            new Picture
                                                            {
                                                                Source = Res(8646),
                                                                Stretch = Stretch.UniformToFill,
                                                                Width = 14,
                                                                Height = 10,
                                                                MarginRight = 5,
                                                            }
                                                        }
                                                    },
                                                    Commands =
                                                    {
                                                        { Res(8300), (s, e) => UiThread.UiInvoker.VwhykdpdBu(new Action(OpenColorDropDown)) }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                },
                                new StackPanel
                                {
                                    MarginLeft = 20,
                                    MarginTop = 110,
                                    Orientation = Orientation.Horizontal,
                                    Children =
                                    {
                                        new TextBlock { Text = Res(8734) },
                                        new ComboBox
                                        {
                                            MarginLeft = 10,
                                            Width = 100,
                                            Height = 26,
                                            SelectedIndex = 0,
                                            Items =
                                            {
                                                Res(8748),
                                                Res(8760),
                                                Res(8768),
                                            },
                                            Commands =
                                            {
                                                { Res(8212), (s, e) => FontStyleComboBox_SelectionChanged(s, (EventArgs)e) }
                                            }
                                        }
                                    }
                                },
                                new Button
                                {
                                    Classes = Res(1554),
                                    Cursor = Cursors.Hand,
                                    Content = Res(8776),
                                    MarginBottom = 6,
                                    MarginRight = 6,
                                    Name = Res(8784),
                                    PresenterFor = this,
                                    Width = 40,
                                    Height = 26,
                                    Commands =
                                    {
                                        { Res(1654), (s, e) => OkButton_Click() }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }));

        if (!DesignMode)
        {
            colorComboBox = FindPresenterByName<ComboBox>(Res(8262));
            colorPreviewBorder = FindPresenterByName<Border>(Res(8588));
            colorSwatch = FindPresenterByName<Border>(Res(8620));
            okButton = FindPresenterByName<Button>(Res(8784));
            LoadStyleFile(Res(6162), false);
            colorComboBox.LostFocus += ColorComboBox_LostFocus;
            colorComboBox.SelectionChanged += ColorComboBox_SelectionChanged;
        }
    }

    private void ColorComboBox_SelectionChanged(object sender, EventArgs e)
    {
        // Only the first selected item is used; this assumes one is selected and that it is a
        // Button carrying a Tag.
        Button selectedButton = null;
        foreach (Button item in colorComboBox.SelectedItems.ToItems())
        {
            selectedButton = item;
            break;
        }
        string colorText = selectedButton.Tag.ToString();
        // The same Tag text feeds both the stored color and the swatch background, so the two stay
        // in step.
        selectedColor = System.Drawing.ColorTranslator.FromHtml(colorText);
        colorSwatch.Background = colorText;
    }

    private void ColorButton_MouseDown(object sender, MouseButtonEventArgs e)
    {
        var button = (Button)sender;
        // Setting SelectedIndex raises SelectionChanged, which updates the color and swatch.
        // Focusing OK then moves focus off the list.
        colorComboBox.IsDropDownOpen = false;
        colorPreviewBorder.Visibility = Visibility.Visible;
        colorComboBox.SelectedIndex = colorComboBox.Items.IndexOf(button);
        okButton.Focus();
    }

    protected override void OnMouseDown(MouseButtonEventArgs e)
    {
        base.OnMouseDown(e);
    }

    private void ColorComboBox_LostFocus(object sender, RoutedEventArgs e)
    {
        // This reverses OpenColorDropDown when focus leaves without a pick.
        colorComboBox.IsDropDownOpen = false;
        colorPreviewBorder.Visibility = Visibility.Visible;
    }

    private void FontSizeComboBox_SelectionChanged(object sender, EventArgs e)
    {
        var comboBox = (ComboBox)sender;
        string sizeName = comboBox.SelectedValue.ToString();
        double size = 14;
        // The shown text is compared with the same resource strings used as items. For example,
        // the sixth item gives 12. Text that matches none keeps 14.
        if (sizeName == Res(8070))
        {
            size = 5.25;
        }
        else if (sizeName == Res(8078))
        {
            size = 7.78;
        }
        else if (sizeName == Res(8088))
        {
            size = 7.87;
        }
        else if (sizeName == Res(8096))
        {
            size = 9;
        }
        else if (sizeName == Res(8106))
        {
            size = 10.5;
        }
        else if (sizeName == Res(8114))
        {
            size = 12;
        }
        else if (sizeName == Res(8124))
        {
            size = 13.75;
        }
        else if (sizeName == Res(8132))
        {
            size = 15.75;
        }
        else if (sizeName == Res(8140))
        {
            size = 18;
        }
        else if (sizeName == Res(8150))
        {
            size = 21;
        }
        else if (sizeName == Res(8158))
        {
            size = 24;
        }
        else if (sizeName == Res(8168))
        {
            size = 27.5;
        }
        else if (sizeName == Res(8176))
        {
            size = 36;
        }
        else if (sizeName == Res(8186))
        {
            size = 42;
        }
        else if (sizeName == Res(8194))
        {
            size = 54;
        }
        else if (sizeName == Res(8202))
        {
            size = 63;
        }
        // Every size change keeps the style last chosen. The style list's own selection is not
        // reread here.
        selectedFont = new Font(Res(812), (float)size, selectedFont.FontStyle);
    }

    private void ColorComboBox_ValueChanged(object sender, EventArgs e)
    {
        var button = (Button)((ComboBox)sender).SelectedValue;
        // With nothing selected, the stored color is left as it was.
        if (button != null)
        {
            string colorText = button.Background.ToString();
            selectedColor = System.Drawing.ColorTranslator.FromHtml(colorText);
        }
    }

    private void FontStyleComboBox_SelectionChanged(object sender, EventArgs e)
    {
        var comboBox = (ComboBox)sender;
        string styleName = comboBox.SelectedValue.ToString();
        FontStyles style = FontStyles.Regular;
        // Text that matches none falls back to Regular.
        if (styleName == Res(8748))
        {
            style = FontStyles.Regular;
        }
        else if (styleName == Res(8760))
        {
            style = FontStyles.Italic;
        }
        else if (styleName == Res(8768))
        {
            style = FontStyles.Bold;
        }
        // Family and size come from the last size choice, so the style applies on top of that
        // size. Choosing a size later rebuilds the font and keeps this style.
        selectedFont = new Font(selectedFont.FontFamily, selectedFont.FontSize, style);
    }

    private void OpenColorDropDown()
    {
        // Focusing the list before opening it lets LostFocus bring the preview back later.
        colorPreviewBorder.Visibility = Visibility.Collapsed;
        colorComboBox.Focus();
        colorComboBox.IsDropDownOpen = true;
    }

    private void OkButton_Click()
    {
        // The result is set before Close so it is in place when the window shuts.
        DialogResult = true;
        Close();
    }
}
