/*
 * Builds the font dialog in code: size, colour and style lists plus an OK button. The colour list
 * holds swatch buttons with hex codes in Tag, and a rounded indicator covers the list while it is
 * closed. Outside design mode the named parts are looked up and the colour list's focus and
 * selection events are wired.
 */
using System;
using CPF;
using CPF.Controls;
using CPF.Drawing;
using App.Localization;
using Color = System.Drawing.Color;
using Colors = CPF.Drawing.Color;

namespace FontPicker
{
    internal partial class FontPickerWindow : Window
    {
        /// <summary>
        /// Starts as the initially shown size and style; the style handler reads its family and
        /// size, so a style picked before any size keeps them.
        /// </summary>
        Font currentFont = new Font("Microsoft YaHei", 12f, FontStyles.Regular);
        Color selectedColor = Color.Red;
        ComboBox colorComboBox;
        Border colorPickerBorder;
        Border colorSwatch;
        Button okButton;

        protected override void InitializeComponent()
        {
            IsAntiAlias = true;
            this.CommandContext = this;
            this.Width = 280;
            this.Height = 230;
            this.Title = "フォント";
            Children.Add(new CPF.Controls.WindowFrame(this, new Grid()
            {
                Size = SizeField.Fill,
                Children =
                {
                    //背景色
                    new Grid() {                         
                        Background=Colors.White,
                        Size=SizeField.Fill,
                        Children=
                        {
                            new Grid()
                            {
                                 Height=180,Width=320,MarginBottom=0,
                                 Background=Colors.White,
                                 Children=
                                 {
                                     new StackPanel()
                                     {
                                          MarginLeft=20,MarginTop=10,
                                          Orientation=Orientation.Horizontal,
                                          Children=
                                          {
                                              new TextBlock()
                                              {
                                                   Text=ResourceStringLoader.LoadResourceString(6910)
                                              },
                                              new ComboBox()
                                              {
                                                   MarginLeft=10,Width=100,Height=26,
                                                   SelectedIndex=5,
                                                   Items=
                                                   {
                                                       ResourceStringLoader.LoadResourceString(6924),
                                                       ResourceStringLoader.LoadResourceString(6932),
                                                       ResourceStringLoader.LoadResourceString(6942),
                                                       ResourceStringLoader.LoadResourceString(6950),
                                                       ResourceStringLoader.LoadResourceString(6960),
                                                       ResourceStringLoader.LoadResourceString(6968),
                                                       ResourceStringLoader.LoadResourceString(6978),
                                                       ResourceStringLoader.LoadResourceString(6986),
                                                       ResourceStringLoader.LoadResourceString(6994),
                                                       ResourceStringLoader.LoadResourceString(7004),
                                                       ResourceStringLoader.LoadResourceString(7012),
                                                       ResourceStringLoader.LoadResourceString(7022),
                                                       ResourceStringLoader.LoadResourceString(7030),
                                                       ResourceStringLoader.LoadResourceString(7040),
                                                       ResourceStringLoader.LoadResourceString(7048),
                                                       ResourceStringLoader.LoadResourceString(7056),
                                                   },
                                                   Commands=
                                                   {
                                                       { ResourceStringLoader.LoadResourceString(7066), FontSizeCommand }
                                                   }
                                              }
                                          }
                                     },
                                     new StackPanel()
                                     {
                                          MarginLeft=20,MarginTop=60,
                                          Orientation=Orientation.Horizontal,
                                          Children=
                                          {
                                              new TextBlock()
                                              {
                                                   Text="FF背景色:"
                                              },
                                              new Grid(){
                                                   Children=
                                                   {
                                                       new ComboBox()
                                                       {
                                                            MarginLeft=10,Width=100,Height=26,
                                                            SelectedIndex=3,Name="dcFontColor",PresenterFor=this,
                                                            Items=
                                                            {
                                                                 new Button(){Classes=ResourceStringLoader.LoadResourceString(4490),
                                                                       Width=50,Height=25,MarginLeft=7,Tag="#FF0000",
                                                                       MarginBottom=4,ToolTip="red",MarginTop=1,
                                                                       Commands={{ResourceStringLoader.LoadResourceString(7154),RedButtonCommand}}},
                                                                 new Button(){Classes=ResourceStringLoader.LoadResourceString(4524),
                                                                       Width=50,Height=25,MarginLeft=7,MarginBottom=4,ToolTip="yellow",
                                                                       Tag="#FFFF00",
                                                                       Commands={{ResourceStringLoader.LoadResourceString(7154),YellowButtonCommand}}},
                                                                 new Button(){Classes=ResourceStringLoader.LoadResourceString(4558),
                                                                       Width=50,Height=25,MarginLeft=7,MarginBottom=4,ToolTip="blue",
                                                                       Tag="#0000CD",
                                                                       Commands={{ResourceStringLoader.LoadResourceString(7154),BlueButtonCommand}}},
                                                                 new Button(){Classes=ResourceStringLoader.LoadResourceString(4592),
                                                                       Width=50,Height=25,MarginLeft=7,MarginBottom=4,ToolTip="green",
                                                                       Tag="#65a536",
                                                                       Commands={{ResourceStringLoader.LoadResourceString(7154),GreenButtonCommand}}},
                                                                 new Button(){Classes=ResourceStringLoader.LoadResourceString(4626),
                                                                       Width=50,Height=25,MarginLeft=7,MarginBottom=4,ToolTip="brown",
                                                                       Tag="#967500",
                                                                       Commands={{ResourceStringLoader.LoadResourceString(7154),BrownButtonCommand}}},

                                                                 new Button(){Classes=ResourceStringLoader.LoadResourceString(4660),
                                                                       Width=50,Height=25,MarginLeft=7,MarginBottom=4,ToolTip="gray",
                                                                       Tag="#888888",
                                                                       Commands={{ResourceStringLoader.LoadResourceString(7154),GrayButtonCommand}}},
                                                                 new Button(){Classes=ResourceStringLoader.LoadResourceString(4694),
                                                                       Width=50,Height=25,MarginLeft=7,MarginBottom=4,ToolTip="purple",
                                                                       Tag="#9E0B8F",
                                                                       Commands={{ResourceStringLoader.LoadResourceString(7154),PurpleButtonCommand}}},
                                                                 new Button(){Classes=ResourceStringLoader.LoadResourceString(4728),
                                                                       Width=50,Height=25,MarginLeft=7,MarginBottom=4,ToolTip="dark-red",
                                                                       Tag="#D57500",
                                                                       Commands={{ResourceStringLoader.LoadResourceString(7154),DarkRedButtonCommand}}},
                                                                 new Button(){Classes=ResourceStringLoader.LoadResourceString(4762),
                                                                       Width=50,Height=25,MarginLeft=7,MarginBottom=4,ToolTip="orange",
                                                                       Tag="#D2691E",
                                                                       Commands={{ResourceStringLoader.LoadResourceString(7154),OrangeButtonCommand}}},
                                                                 new Button(){Classes=ResourceStringLoader.LoadResourceString(4796),
                                                                       Width=50,Height=25,MarginLeft=7,MarginBottom=4,ToolTip="violet",
                                                                       Tag="#D02090",
                                                                       Commands={{ResourceStringLoader.LoadResourceString(7154),VioletButtonCommand}}},
                                                                 new Button(){Classes=ResourceStringLoader.LoadResourceString(4832),
                                                                       Width=50,Height=25,MarginLeft=7,MarginBottom=4,ToolTip="turquoise",
                                                                       Tag="#4682B4",
                                                                       Commands={{ResourceStringLoader.LoadResourceString(7154),TurquoiseButtonCommand}}},
                                                                 new Button(){Classes=ResourceStringLoader.LoadResourceString(4866),
                                                                       Width=50,Height=25,MarginLeft=7,MarginBottom=4,ToolTip="silver",
                                                                       Tag="#94836A",
                                                                       Commands={{ResourceStringLoader.LoadResourceString(7154),SilverButtonCommand}}},
                                                                 new Button(){Classes=ResourceStringLoader.LoadResourceString(4902),
                                                                       Width=50,Height=25,MarginLeft=7,MarginBottom=4,Tag="#6E3BB2",
                                                                       ToolTip="dark",
                                                                       Commands={{ResourceStringLoader.LoadResourceString(7154),DarkButtonCommand}}},
                                                                 new Button(){Classes=ResourceStringLoader.LoadResourceString(4938),
                                                                       Width=50,Height=25,MarginLeft=7,MarginBottom=4,ToolTip="lime",
                                                                       Tag="#89f40e",
                                                                       Commands={{ResourceStringLoader.LoadResourceString(7154),LimeButtonCommand}}},
                                                                 new Button(){Classes=ResourceStringLoader.LoadResourceString(4974),
                                                                       Width=50,Height=25,MarginLeft=7,MarginBottom=4,ToolTip="white",
                                                                       Tag="#FFFFFF",
                                                                       Commands={{ResourceStringLoader.LoadResourceString(7154),WhiteButtonCommand}}},
                                                            },
                                                            Commands=
                                                            {
                                                                 { ResourceStringLoader.LoadResourceString(7066), ColorComboCommand }
                                                            }
                                                       },
                                                       new Border
                                                       {
                                                            BorderFill = "53,53,153,255", BorderThickness = new Thickness(1), BorderType = BorderType.BorderThickness, CornerRadius = new CornerRadius(15),
                                                            Width=100,Height=27,
                                                            MarginLeft=10,
                                                            Background=Colors.White,Name="bgIndicator_id",PresenterFor=this,
                                                            Child=new Grid()
                                                            {
                                                                 Size=SizeField.Fill,
                                                                 Children=
                                                                 {
                                                                      new Border()
                                                                      {
                                                                           IsAntiAlias=true,Width=40,Height=20,
                                                                           MarginLeft=3,Name="bgColorIndicator",PresenterFor=this,
                                                                           CornerRadius=new CornerRadius(10),
                                                                           Background=Colors.Red,BorderType=BorderType.BorderThickness
                                                                      },
                                                                      new Picture(){
                                                                           Source="ButtonBg",Stretch=Stretch.UniformToFill,
                                                                           Width=14,Height=10,MarginRight=5}
                                                                 },
                                                            },
                                                            Commands=
                                                            {
                                                                 { ResourceStringLoader.LoadResourceString(7154), ColorIndicatorCommand }
                                                            }
                                                       }
                                                   }
                                              }
                                          }
                                     },
                                     new StackPanel()
                                     {
                                          MarginLeft=20,MarginTop=110,
                                          Orientation=Orientation.Horizontal,
                                          Children=
                                          {
                                              new TextBlock()
                                              {
                                                   Text="字様式:"
                                              },
                                              new ComboBox()
                                              {
                                                   MarginLeft=10,Width=100,Height=26,
                                                   SelectedIndex=0,
                                                   Items=
                                                   {
                                                        ResourceStringLoader.LoadResourceString(7614),
                                                        ResourceStringLoader.LoadResourceString(7626),
                                                        ResourceStringLoader.LoadResourceString(7634)
                                                   },
                                                   Commands=
                                                   {
                                                        { ResourceStringLoader.LoadResourceString(7066), FontStyleCommand }
                                                   }
                                              }
                                          }
                                     },
                                     new Button{Classes=ResourceStringLoader.LoadResourceString(6330),
                                         Cursor=Cursors.Hand,Content=ResourceStringLoader.LoadResourceString(7642),
                                         MarginBottom=6,MarginRight=6,Name="btExe",PresenterFor=this,Width=40,
                                         Height=26,
                                         Commands={{ResourceStringLoader.LoadResourceString(4468),OkButtonCommand}}}
                                 }
                            }
                        }
                    }
                },
            }));
            if (!DesignMode)
            {
                colorComboBox = this.FindPresenterByName<ComboBox>("dcFontColor");
                colorPickerBorder = this.FindPresenterByName<Border>("bgIndicator_id");
                colorSwatch = this.FindPresenterByName<Border>("bgColorIndicator");
                okButton = this.FindPresenterByName<Button>("btExe");
                this.LoadStyleFile("InnerWin", false);
                colorComboBox.LostFocus += this.OnColorComboLostFocus;
                colorComboBox.SelectionChanged += OnColorComboSelectionChanged;
            }
        }

        /// <summary>
        /// Uses the first selected button. Its Tag, such as "#FF0000", is parsed into selectedColor
        /// and also painted on the indicator swatch, so the two stay in step.
        /// </summary>
        void OnColorComboSelectionChanged(object sender, EventArgs e)
        {
            var selectedItems = colorComboBox.SelectedItems.ToItems();
            Button selectedButton = null;
            foreach (Button item in selectedItems)
            {
                selectedButton = item;
                break;
            }
            string colorText = selectedButton.Tag.ToString();
            selectedColor = System.Drawing.ColorTranslator.FromHtml(colorText);
            colorSwatch.Background = colorText;
        }

        /// <summary>
        /// Selecting the button by index lets the selection handler update the colour. Focusing OK
        /// moves focus off the colour list.
        /// </summary>
        void OnColorButtonMouseDown(object sender, CPF.Input.MouseButtonEventArgs e)
        {
            var button = (Button)sender;
            colorComboBox.IsDropDownOpen = false;
            colorPickerBorder.Visibility = Visibility.Visible;
            colorComboBox.SelectedIndex = colorComboBox.Items.IndexOf(button);
            okButton.Focus();
        }

        protected override void OnMouseDown(CPF.Input.MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Reverses ShowColorDropDown when the list loses focus.
        /// </summary>
        void OnColorComboLostFocus(object sender, RoutedEventArgs e)
        {
            colorComboBox.IsDropDownOpen = false;
            colorPickerBorder.Visibility = Visibility.Visible;
        } 
    }
}
