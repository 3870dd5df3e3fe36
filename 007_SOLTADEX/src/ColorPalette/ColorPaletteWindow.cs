/*
 * Shows a grid of color buttons; clicking one parses its background into SelectedColor, keeps its
 * tooltip as SelectedColorName, and closes the dialog with DialogResult true.
 */
using App.Localization;
using static App.Localization.ResourceStringLoader;

namespace ColorPalette
{
    internal class ColorPaletteWindow:CPF.Controls.Window
    {
        internal System.Drawing.Color SelectedColor;
        internal string SelectedColorName;

        void OnColorButtonClick(object sender,CPF.Input.MouseButtonEventArgs e)
        {
            CPF.Controls.Button button= (CPF.Controls.Button)sender;
            string colorText= button.Background.ToString();
            // The first button's tooltip resource marks the transparent choice, so its background
            // text is replaced by the text of Transparent.
            if (button.ToolTip.ToString() == LoadResourceString(4460))
            {
                CPF.Drawing.Color transparent= CPF.Drawing.Color.Transparent;
                colorText = transparent.ToString();
            }
            SelectedColor = System.Drawing.ColorTranslator.FromHtml(colorText);
            SelectedColorName = button.ToolTip.ToString();
            base.DialogResult = true;
            base.Close();
        }

     

        protected override void InitializeComponent()
        {
            base.IsAntiAlias = true;
            this.Title = LoadResourceString(4420);
            this.CommandContext = this;
            this.Width = 155;
            this.Height = 200;
            this.Children.Add(new CPF.Controls.WindowFrame(this,new CPF.Controls.Grid
            {
                Size=CPF.SizeField.Fill,
                Children=
                {
                    new CPF.Controls.WrapPanel
                    {
                        Height=150,
                        Width=147,
                        MarginBottom=0,
                        Children=
                        {
                            new CPF.Controls.Button
                            {

                                Classes= LoadResourceString(4432),

                                Width=24,Height=24,
                                MarginLeft=10,
                                MarginTop=10,
                                ToolTip=LoadResourceString(4460),
                                Commands=
                                {
                                    { LoadResourceString(4468),(s, e) => OnColorButtonClick(s, (CPF.Input.MouseButtonEventArgs)e)}
                                }
                            },
                            new CPF.Controls.Button
                            {

                                Classes=LoadResourceString(4490), Width=24,Height=24,MarginLeft=10,MarginTop=10,
                                ToolTip=LoadResourceString(4518),
                                  Commands=
                                {
                                    { LoadResourceString(4468),(s, e) => OnColorButtonClick(s, (CPF.Input.MouseButtonEventArgs)e)}
                                }
                            },new CPF.Controls.Button
                            {
                                Classes=LoadResourceString(4524), Width=24,Height=24,MarginLeft=10,MarginTop=10,ToolTip=LoadResourceString(4552),  Commands=
                                {
                                    { LoadResourceString(4468),(s, e) => OnColorButtonClick(s, (CPF.Input.MouseButtonEventArgs)e)}
                                }
                            },
                             new CPF.Controls.Button
                            {
                                Classes=LoadResourceString(4558), Width=24,Height=24,MarginLeft=10,MarginTop=10,ToolTip=LoadResourceString(4586),  Commands=
                                {
                                    { LoadResourceString(4468),(s, e) => OnColorButtonClick(s, (CPF.Input.MouseButtonEventArgs)e)}
                                }
                            },
                              new CPF.Controls.Button
                            {
                                Classes=LoadResourceString(4592), Width=24,Height=24,MarginLeft=10,MarginTop=10,ToolTip=LoadResourceString(4620),  Commands=
                                {
                                    { LoadResourceString(4468),(s, e) => OnColorButtonClick(s, (CPF.Input.MouseButtonEventArgs)e)}
                                }
                            },
                                new CPF.Controls.Button
                            {
                                Classes=LoadResourceString(4626), Width=24,Height=24,MarginLeft=10,MarginTop=10,ToolTip=LoadResourceString(4654),  Commands=
                                {
                                    { LoadResourceString(4468),(s, e) => OnColorButtonClick(s, (CPF.Input.MouseButtonEventArgs)e)}
                                }
                                 },
                                  new CPF.Controls.Button
                            {
                                Classes=LoadResourceString(4660), Width=24,Height=24,MarginLeft=10,MarginTop=10,ToolTip=LoadResourceString(4688),  Commands=
                                {
                                    { LoadResourceString(4468),(s, e) => OnColorButtonClick(s, (CPF.Input.MouseButtonEventArgs)e)}
                                }
                                  },
                                   new CPF.Controls.Button
                            {
                                Classes=LoadResourceString(4694),Width=24,Height=24,MarginLeft=10,MarginTop=10,ToolTip=LoadResourceString(4722),  Commands=
                                {
                                    { LoadResourceString(4468),(s, e) => OnColorButtonClick(s, (CPF.Input.MouseButtonEventArgs)e)}
                                }
                                   },
                                    new CPF.Controls.Button
                            {
                                Classes=LoadResourceString(4728),Width=24,Height=24,MarginLeft=10,MarginTop=10,ToolTip=LoadResourceString(4756),  Commands=
                                {
                                    { LoadResourceString(4468),(s, e) => OnColorButtonClick(s, (CPF.Input.MouseButtonEventArgs)e)}
                                }
                                    },
                                     new CPF.Controls.Button
                            {
                                Classes=LoadResourceString(4762),Width=24,Height=24,MarginLeft=10,MarginTop=10,ToolTip=LoadResourceString(4790),  Commands=
                                {
                                    { LoadResourceString(4468),(s, e) => OnColorButtonClick(s, (CPF.Input.MouseButtonEventArgs)e)}
                                }
                                     },
                                      new CPF.Controls.Button
                            {
                                Classes=LoadResourceString(4796),Width=24,Height=24,MarginLeft=10,MarginTop=10,ToolTip=LoadResourceString(4824),  Commands=
                                {
                                    { LoadResourceString(4468),(s, e) => OnColorButtonClick(s, (CPF.Input.MouseButtonEventArgs)e)}
                                }
                                      },
                                       new CPF.Controls.Button
                            {
                                Classes=LoadResourceString(4832),Width=24,Height=24,MarginLeft=10,MarginTop=10,ToolTip=LoadResourceString(4860),  Commands=
                                {
                                    { LoadResourceString(4468),(s, e) => OnColorButtonClick(s, (CPF.Input.MouseButtonEventArgs)e)}
                                }
                                       },
                                        new CPF.Controls.Button
                            {
                                Classes=LoadResourceString(4866),Width=24,Height=24,MarginLeft=10,MarginTop=10,ToolTip=LoadResourceString(4894),  Commands=
                                {
                                    { LoadResourceString(4468),(s, e) => OnColorButtonClick(s, (CPF.Input.MouseButtonEventArgs)e)}
                                }
                                        },
                                         new CPF.Controls.Button
                            {
                                Classes=LoadResourceString(4902), Width=24,Height=24,MarginLeft=10,MarginTop=10,ToolTip=LoadResourceString(4930),  Commands=
                                {
                                    { LoadResourceString(4468),(s, e) => OnColorButtonClick(s, (CPF.Input.MouseButtonEventArgs)e)}
                                }
                                         },
                                          new CPF.Controls.Button
                            {
                                Classes=LoadResourceString(4938), Width=24,Height=24,MarginLeft=10,MarginTop=10,ToolTip=LoadResourceString(4966),  Commands=
                                {
                                    { LoadResourceString(4468),(s, e) => OnColorButtonClick(s, (CPF.Input.MouseButtonEventArgs)e)}
                                }
                                          },
                                           new CPF.Controls.Button
                            {
                                Classes=LoadResourceString(4974), Width=24,Height=24,MarginLeft=10,MarginTop=10,ToolTip=LoadResourceString(5002),  Commands=
                                {
                                    { LoadResourceString(4468),(s, e) => OnColorButtonClick(s, (CPF.Input.MouseButtonEventArgs)e)}
                                }
                                           },

                    }



                  }
                }
            }));
            if (!base.DesignMode)
            {
                this.LoadStyleFile(LoadResourceString(4030));
            }
        }
    }
}
