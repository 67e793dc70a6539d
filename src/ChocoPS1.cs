namespace IxtaLia
{
    class ChocoPS1
    {
        // plain Chocolatey installer, written when the download from chocolatey.org fails
        public static string psInstallerContent = @"
Set-ExecutionPolicy Bypass -Scope Process -Force
[System.Net.ServicePointManager]::SecurityProtocol = [System.Net.ServicePointManager]::SecurityProtocol -bor 3072
$packageZip = Join-Path $env:TEMP 'chocolatey.zip'
$packageDir = Join-Path $env:TEMP 'chocolatey'
(New-Object System.Net.WebClient).DownloadFile('https://community.chocolatey.org/api/v2/package/chocolatey', $packageZip)
Expand-Archive -Path $packageZip -DestinationPath $packageDir -Force
& (Join-Path $packageDir 'tools\chocolateyInstall.ps1')
";
    }
}
