// ps.cpp - part of the stand-in for the vendor's IGPDF19nu.dll (see igpdf.h):
// the PostScript engine, converting PostScript to PDF with Ghostscript (gs -sDEVICE=pdfwrite).
#include "igpdf.h"
#include <fcntl.h>
#include <spawn.h>
#include <sys/stat.h>
#include <sys/wait.h>
#include <unistd.h>
#include <cerrno>
#include <cstdlib>
#include <cstring>
#include <fstream>
#include <map>
#include <sstream>

extern char** environ;

struct PsEngine
{
	int initCount = 0;
	std::map<int, std::string> resourcePaths, hostFontPaths;
	std::string atmFile, iccProfile, startupFile, vmFile, tempDir;
	std::string cacheKey, cachePdf; // last conversion: its input + arguments, and its PDF
};

static bool ig_is_dir(const std::string& path)
{
	struct stat st;
	return !path.empty() && stat(path.c_str(), &st) == 0 && S_ISDIR(st.st_mode);
}

static bool ig_is_file(const std::string& path)
{
	struct stat st;
	return !path.empty() && stat(path.c_str(), &st) == 0 && S_ISREG(st.st_mode);
}

static std::string ig_read_file(const std::string& path)
{
	std::ifstream f(path, std::ios::binary);
	std::ostringstream s;
	s << f.rdbuf();
	return s.str();
}

// A new empty temp file "<dir>/igps-XXXXXX<suffix>"; "" on failure.
static std::string ig_temp_file(const std::string& dir, const char* suffix)
{
	std::string name = dir + "/igps-XXXXXX" + suffix;
	std::vector<char> buf(name.begin(), name.end());
	buf.push_back(0);
	int fd = mkstemps(buf.data(), (int)strlen(suffix));
	if (fd < 0)
		return std::string();
	close(fd);
	return buf.data();
}

static std::string ig_temp_dir(PsEngine* e)
{
	std::string dir = e->tempDir;
	if (!ig_is_dir(dir))
	{
		const char* t = getenv("TMPDIR");
		dir = t && *t ? t : "/tmp";
	}
	while (dir.size() > 1 && dir.back() == '/')
		dir.pop_back();
	return dir;
}

// gs's arguments before the output file: font paths, font map, pages, resolution.
static std::vector<std::string> ig_gs_args(PsEngine* e, int pageNum, int outDpi)
{
	std::vector<std::string> a = {"gs", "-q", "-dSAFER", "-dBATCH", "-dNOPAUSE", "-sDEVICE=pdfwrite"};
	if (outDpi > 0)
		a.push_back("-r" + std::to_string(outDpi));
	if (pageNum > 0)
	{
		a.push_back("-dFirstPage=" + std::to_string(pageNum));
		a.push_back("-dLastPage=" + std::to_string(pageNum));
	}
	std::string fontPath;
	for (auto* paths : {&e->resourcePaths, &e->hostFontPaths})
		for (auto& kv : *paths)
		{
			std::string dir = kv.second;
			while (dir.size() > 1 && dir.back() == '/')
				dir.pop_back();
			if (ig_is_dir(dir) && (":" + fontPath + ":").find(":" + dir + ":") == std::string::npos)
				fontPath += (fontPath.empty() ? "" : ":") + dir;
		}
	if (!fontPath.empty())
		a.push_back("-sFONTPATH=" + fontPath);
	if (ig_is_file(e->atmFile))
		a.push_back("-sFONTMAP=Fontmap:" + e->atmFile); // gs's own map first, then the engine's
	return a;
}

// Runs gs; returns its exit status (-1 when it could not be run) and the tail of what it printed.
static int ig_run_gs(const std::vector<std::string>& args, const std::string& logPath, std::string& log)
{
	std::vector<char*> argv;
	for (auto& s : args)
		argv.push_back((char*)s.c_str());
	argv.push_back(nullptr);
	posix_spawn_file_actions_t fa;
	posix_spawn_file_actions_init(&fa);
	posix_spawn_file_actions_addopen(&fa, 0, "/dev/null", O_RDONLY, 0);
	posix_spawn_file_actions_addopen(&fa, 1, logPath.c_str(), O_WRONLY | O_TRUNC, 0);
	posix_spawn_file_actions_adddup2(&fa, 1, 2); // gs prints its errors on stdout
	pid_t pid;
	int rc = posix_spawnp(&pid, "gs", &fa, nullptr, argv.data(), environ);
	posix_spawn_file_actions_destroy(&fa);
	if (rc != 0)
	{
		log = std::string("cannot run gs: ") + strerror(rc);
		return -1;
	}
	int status = 0;
	pid_t w;
	while ((w = waitpid(pid, &status, 0)) < 0 && errno == EINTR)
		;
	log = ig_read_file(logPath);
	size_t at = log.rfind("Error:");
	if (at != std::string::npos)
		log.erase(0, at);
	if (log.size() > 1000)
		log = log.substr(log.size() - 1000);
	while (!log.empty() && (log.back() == '\n' || log.back() == '\r' || log.back() == ' '))
		log.pop_back();
	if (w < 0)
		return 0; // reaped by someone else (a host's SIGCHLD handler): judged by the output
	return WIFEXITED(status) ? WEXITSTATUS(status) : 128;
}

IG_EXPORT void* CPSEngine_Create(unsigned int debugLevel)
{
	(void)debugLevel;
	IG_LOCK;
	IG_TRY { return new PsEngine; }
	IG_CATCH(nullptr)
}

#define IG_PS_SET(body) \
	IG_LOCK; \
	PsEngine* ps = (PsEngine*)e; \
	if (!ps) \
		return; \
	IG_TRY { body; } \
	IG_CATCH_VOID

IG_EXPORT void CPSEngine_AddResourcePath(void* e, int index, const char* path) { IG_PS_SET(ps->resourcePaths[index] = ig_path(path)) }
IG_EXPORT void CPSEngine_AddHostFontPath(void* e, int index, const char* path) { IG_PS_SET(ps->hostFontPaths[index] = ig_path(path)) }
IG_EXPORT void CPSEngine_SetATMFile(void* e, const char* path) { IG_PS_SET(ps->atmFile = ig_path(path)) }
IG_EXPORT void CPSEngine_SetICCProfilePath(void* e, const char* path) { IG_PS_SET(ps->iccProfile = ig_path(path)) }
IG_EXPORT void CPSEngine_SetStartupFile(void* e, const char* path) { IG_PS_SET(ps->startupFile = ig_path(path)) }
IG_EXPORT void CPSEngine_SetVMFile(void* e, const char* path) { IG_PS_SET(ps->vmFile = ig_path(path)) }
IG_EXPORT void CPSEngine_SetTempDir(void* e, const char* dir) { IG_PS_SET(ps->tempDir = ig_path(dir)) }
IG_EXPORT void CPSEngine_InitializePS(void* e) { IG_PS_SET(ps->initCount++) }
IG_EXPORT void CPSEngine_TerminatePS(void* e) { IG_PS_SET(if (ps->initCount > 0) ps->initCount--) }

IG_EXPORT int CPSEngine_GetInitCount(void* e)
{
	IG_LOCK;
	return e ? ((PsEngine*)e)->initCount : 0;
}

IG_EXPORT void CPSEngine_Delete(void* e)
{
	IG_LOCK;
	delete (PsEngine*)e;
}

// pageNum/outDpi/outPath/lessMem receive the C# caller's pageWidth/pageHeight/jobOptionsFile/autoPosition:
// pageNum <= 0 = all pages, outDpi <= 0 = gs's default, outPath is never written, lessMem is ignored.
IG_EXPORT int CPSEngine_ConvertPStoPDF_buf(void* e, const unsigned char* in, int inSize, int pageNum, int outDpi,
	const char* outPath, int lessMem, unsigned char* out, int outSize)
{
	(void)outPath;
	(void)lessMem;
	IG_LOCK;
	PsEngine* ps = (PsEngine*)e;
	if (!ps)
		return -1;
	IG_TRY
	{
		if (!in || inSize <= 0)
		{
			ig_set_error(-1, "no PostScript data");
			return -1;
		}
		std::vector<std::string> args = ig_gs_args(ps, pageNum, outDpi);
		std::string key;
		for (auto& a : args)
			key += a + '\n';
		key += ps->vmFile + '\n' + ps->startupFile + '\n';
		key.append((const char*)in, (size_t)inSize);
		if (key != ps->cacheKey)
		{
			ps->cacheKey.clear();
			ps->cachePdf.clear();
			std::string dir = ig_temp_dir(ps);
			std::string psPath = ig_temp_file(dir, ".ps"), pdfPath = ig_temp_file(dir, ".pdf"), logPath = ig_temp_file(dir, ".log");
			if (psPath.empty() || pdfPath.empty() || logPath.empty())
			{
				ig_set_error(-1, "cannot create temporary files in " + dir);
				for (auto* f : {&psPath, &pdfPath, &logPath})
					if (!f->empty())
						unlink(f->c_str());
				return -1;
			}
			std::ofstream(psPath, std::ios::binary).write((const char*)in, inSize);
			args.push_back("-sOutputFile=" + pdfPath);
			if (ig_is_file(ps->vmFile))
				args.push_back(ps->vmFile);
			if (ig_is_file(ps->startupFile))
				args.push_back(ps->startupFile);
			args.push_back(psPath);
			std::string log;
			int status = ig_run_gs(args, logPath, log);
			std::string pdf = ig_read_file(pdfPath);
			unlink(psPath.c_str());
			unlink(pdfPath.c_str());
			unlink(logPath.c_str());
			if (status != 0 || pdf.compare(0, 5, "%PDF-") != 0)
			{
				ig_set_error(-1, log.empty() ? "gs failed with status " + std::to_string(status) : log);
				return -1;
			}
			ps->cacheKey.swap(key);
			ps->cachePdf.swap(pdf);
		}
		int size = (int)ps->cachePdf.size();
		if (out && outSize >= size)
			memcpy(out, ps->cachePdf.data(), size);
		return size;
	}
	IG_CATCH(-1)
}
