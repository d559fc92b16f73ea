/*
 * Copies a bundled asset of the given name into the app's files directory and returns that file.
 * The copy happens only when no file of that name exists yet, so an existing copy is never
 * replaced.
 */
using Android.Content;
using System.IO;

namespace SmartTouch.Droid
{
    public static class PdfUtils
    {
        public static Java.IO.File CopyLegal (Context context, string fileName)
        {
            var file = new Java.IO.File(context.FilesDir, fileName);

            if (!file.Exists())
            {
                // WorldReadable lets the external viewer open the copy.
                using (var outputStream = context.OpenFileOutput(file.Name, FileCreationMode.WorldReadable))
                {
                    using (var inputStream = context.Assets.Open(fileName))
                    {
                        inputStream.CopyTo(outputStream);
                    }
                }
            }

            return file;
        }
    }
}
