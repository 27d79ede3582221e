/*
 * Stand-in for the maker's native efcrypt.dll (AES file encryption and the USB hardware key),
 * which is not available here. Built as libefcrypt.so; Mono resolves DllImport("efcrypt.dll")
 * to it through LD_LIBRARY_PATH. Only the entry points Evdetec.ED.Main calls through
 * Cryptography/AESImport.cs and Cryptography/DongleImport.cs are written.
 *
 * AES: AES-128-CBC with PKCS#7 through OpenSSL's libcrypto. With IsEmembedIV the 16-byte IV is
 * written before the ciphertext on encryption and read from the first 16 bytes on decryption.
 * A failure returns a negative code and leaves no output file.
 *
 * Dongle: a simulated device whose state lives in the text file named by the environment
 * variable EFCRYPT_DONGLE, one "name=value" per line ('#' starts a comment):
 *   developer_id=0000ABCD                          hex
 *   product_id=00000001                            hex
 *   serial=0000001A-000000FF                       hex hi-lo, as Key.Serial shows it
 *   key=00112233445566778899AABBCCDDEEFF           16-byte AES key, hex
 *   memory0=00000000                               memory cell 0, hex
 * and the description block that setdongledesc saves (absent = never written):
 *   desc_last_used (ticks, decimal), desc_memory (hex), desc_major, desc_minor,
 *   desc_state (decimal), desc_master, desc_salt (16 bytes hex), desc_text (UTF-16 units, hex).
 * The block's expiry (Time) is neither saved nor read: it is the licence, which this simulated
 * key never carries, so it always reads as 0 ("never registered").
 * No variable or no readable file: no dongle is plugged.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <openssl/evp.h>
#include <openssl/rand.h>

#define EXPORT __attribute__((visibility("default")))

/*
 * Mirrors CryptContext (AESImport.cs): six one-byte flags, int, three 16-byte arrays, four
 * strings. Mono on Linux marshals the LPTStr fields as UTF-8 (TCHAR is char there); the string
 * argument of keyfromhex stays UTF-16 (CharSet.Unicode).
 */
typedef struct {
  uint8_t IsProceed;
  uint8_t IsKeySpecified;
  uint8_t IsIVSpecified;
  uint8_t IsEmembedIV;
  uint8_t IsEncrypt;
  uint8_t IsDecrypt;
  int32_t KeySize;
  uint8_t AesKey[16];
  uint8_t AesIV[16];
  uint8_t AesLastBlock[16];
  const char *InputFile;
  const char *OutputFile;
  const char *KeyFile;
  const char *IVFile;
} CryptContext;

/* Mirrors DongleContext, DongleDescription and DongleKey (DongleCryptographic.cs). */
typedef struct {
  uint32_t DeveloperId;
  uint32_t ProductId;
  uint32_t SerialHi;
  uint32_t SerialLo;
} DongleContext;

typedef struct {
  uint32_t structSize;
  uint16_t Description[33];
  int64_t Time;
  uint32_t MemoryValue;
  int64_t LastUsedTime;
  uint32_t MajorVersion;
  uint32_t MinorVersion;
  uint32_t State;
  uint8_t MasterDigital[16];
  uint8_t Salt[16];
} DongleDescription;

typedef struct {
  uint32_t structSize;
  uint16_t Description[33];
  int64_t Time;
  uint32_t State;
  uint8_t Key[16];
  uint8_t Salt[16];
} DongleKey;

/* The simulated dongle as read from the state file. */
typedef struct {
  DongleContext id;
  uint8_t key[16];
  uint32_t memory0;
  DongleDescription desc;
} Dongle;

#define E_ARG (-1)
#define E_INPUT (-2)
#define E_OUTPUT (-3)
#define E_CRYPT (-4)
#define E_NODONGLE (-5)

/* Helpers */

static int hexval(int c) {
  if (c >= '0' && c <= '9') return c - '0';
  if (c >= 'a' && c <= 'f') return c - 'a' + 10;
  if (c >= 'A' && c <= 'F') return c - 'A' + 10;
  return -1;
}

/* Parses exactly 2*n hex digits (8-bit chars) into n bytes. */
static int bytes_from_hex(const char *s, uint8_t *out, size_t n) {
  for (size_t i = 0; i < n; i++) {
    int hi = hexval((unsigned char) s[2 * i]);
    int lo = hi < 0 ? -1 : hexval((unsigned char) s[2 * i + 1]);
    if (lo < 0) {
      return E_ARG;
    }
    out[i] = (uint8_t) (hi << 4 | lo);
  }
  return s[2 * n] == 0 ? 0 : E_ARG;
}

/* Same for a UTF-16 hex string handed in by the caller. */
static int bytes_from_hex16(const uint16_t *s, uint8_t *out, size_t n) {
  char buf[65];
  size_t i = 0;
  if (s == NULL) {
    return E_ARG;
  }
  for (; s[i] != 0 && i < sizeof(buf) - 1; i++) {
    buf[i] = s[i] < 0x80 ? (char) s[i] : '?';
  }
  buf[i] = 0;
  return bytes_from_hex(buf, out, n);
}

static void put_hex(FILE *f, const char *name, const uint8_t *b, size_t n) {
  fprintf(f, "%s=", name);
  for (size_t i = 0; i < n; i++) {
    fprintf(f, "%02X", b[i]);
  }
  fputc('\n', f);
}

/* AES */

static void reset_context(CryptContext *ctx) {
  ctx->IsProceed = ctx->IsKeySpecified = ctx->IsIVSpecified = 0;
  ctx->IsEmembedIV = ctx->IsEncrypt = ctx->IsDecrypt = 0;
  ctx->KeySize = 16;
  memset(ctx->AesKey, 0, 16);
  memset(ctx->AesIV, 0, 16);
  memset(ctx->AesLastBlock, 0, 16);
}

EXPORT int alloc_crypt(CryptContext *ctx) {
  if (ctx == NULL) {
    return E_ARG;
  }
  reset_context(ctx);
  return 0;
}

EXPORT int init_crypt(CryptContext *ctx) {
  return alloc_crypt(ctx);
}

/* The string pointers belong to the caller's marshaller and are left as they are. */
EXPORT int free_crypt(CryptContext *ctx) {
  return alloc_crypt(ctx);
}

EXPORT int keyfromhex(CryptContext *ctx, const uint16_t *hex) {
  if (ctx == NULL || bytes_from_hex16(hex, ctx->AesKey, 16) != 0) {
    return E_ARG;
  }
  ctx->KeySize = 16;
  ctx->IsKeySpecified = 1;
  return 0;
}

EXPORT int ivgenerate(CryptContext *ctx) {
  if (ctx == NULL || RAND_bytes(ctx->AesIV, 16) != 1) {
    return E_CRYPT;
  }
  ctx->IsIVSpecified = 1;
  return 0;
}

/* Runs InputFile through AES-128-CBC into OutputFile; the output is removed on any failure. */
static int run_cipher(CryptContext *ctx, int enc) {
  const char *in_name = ctx == NULL ? NULL : ctx->InputFile;
  const char *out_name = ctx == NULL ? NULL : ctx->OutputFile;
  FILE *in = NULL, *out = NULL;
  EVP_CIPHER_CTX *c = NULL;
  uint8_t buf[16384], obuf[16384 + 16];
  size_t n;
  int olen, rc = 0;

  if (ctx == NULL || !ctx->IsKeySpecified || ctx->KeySize != 16 || in_name == NULL || out_name == NULL) {
    return E_ARG;
  }
  ctx->IsProceed = 0;
  in = fopen(in_name, "rb");
  if (in == NULL) {
    rc = E_INPUT;
    goto done;
  }
  if (enc && !ctx->IsIVSpecified && ivgenerate(ctx) != 0) {
    rc = E_CRYPT;
    goto done;
  }
  if (!enc && ctx->IsEmembedIV) {
    if (fread(ctx->AesIV, 1, 16, in) != 16) {
      rc = E_INPUT;
      goto done;
    }
    ctx->IsIVSpecified = 1;
  }
  if (!ctx->IsIVSpecified) {
    rc = E_ARG;
    goto done;
  }
  out = fopen(out_name, "wb");
  if (out == NULL) {
    rc = E_OUTPUT;
    goto done;
  }
  if (enc && ctx->IsEmembedIV && fwrite(ctx->AesIV, 1, 16, out) != 16) {
    rc = E_OUTPUT;
    goto done;
  }
  c = EVP_CIPHER_CTX_new();
  if (c == NULL || EVP_CipherInit_ex(c, EVP_aes_128_cbc(), NULL, ctx->AesKey, ctx->AesIV, enc) != 1) {
    rc = E_CRYPT;
    goto done;
  }
  while ((n = fread(buf, 1, sizeof(buf), in)) > 0) {
    if (EVP_CipherUpdate(c, obuf, &olen, buf, (int) n) != 1) {
      rc = E_CRYPT;
      goto done;
    }
    if (fwrite(obuf, 1, (size_t) olen, out) != (size_t) olen) {
      rc = E_OUTPUT;
      goto done;
    }
    if (enc && olen >= 16) {
      memcpy(ctx->AesLastBlock, obuf + olen - 16, 16);
    }
  }
  if (ferror(in)) {
    rc = E_INPUT;
    goto done;
  }
  /* A wrong key or a damaged file shows here as bad padding or a partial block. */
  if (EVP_CipherFinal_ex(c, obuf, &olen) != 1) {
    rc = E_CRYPT;
    goto done;
  }
  if (fwrite(obuf, 1, (size_t) olen, out) != (size_t) olen) {
    rc = E_OUTPUT;
    goto done;
  }
  if (enc && olen >= 16) {
    memcpy(ctx->AesLastBlock, obuf + olen - 16, 16);
  }
  ctx->IsProceed = 1;

done:
  EVP_CIPHER_CTX_free(c);
  if (in != NULL) {
    fclose(in);
  }
  if (out != NULL && fclose(out) != 0 && rc == 0) {
    rc = E_OUTPUT;
  }
  if (rc != 0 && out != NULL) {
    remove(out_name);
  }
  return rc;
}

EXPORT int encrypt(CryptContext *ctx) {
  return run_cipher(ctx, 1);
}

EXPORT int decrypt(CryptContext *ctx) {
  return run_cipher(ctx, 0);
}

/* Dongle */

/* Reads the state file; 0 when a dongle is "plugged", E_NODONGLE otherwise. */
static int load_dongle(Dongle *d) {
  const char *path = getenv("EFCRYPT_DONGLE");
  char line[512];
  int have_id = 0, have_key = 0;
  FILE *f;

  memset(d, 0, sizeof(*d));
  d->desc.structSize = sizeof(DongleDescription);
  if (path == NULL || *path == 0 || (f = fopen(path, "r")) == NULL) {
    return E_NODONGLE;
  }
  while (fgets(line, sizeof(line), f) != NULL) {
    char *v = strchr(line, '=');
    line[strcspn(line, "\r\n#")] = 0;
    if (v == NULL || v >= line + strlen(line)) {
      continue;
    }
    *v++ = 0;
    if (strcmp(line, "developer_id") == 0) {
      d->id.DeveloperId = (uint32_t) strtoul(v, NULL, 16);
      have_id |= 1;
    } else if (strcmp(line, "product_id") == 0) {
      d->id.ProductId = (uint32_t) strtoul(v, NULL, 16);
      have_id |= 2;
    } else if (strcmp(line, "serial") == 0) {
      char *lo = strchr(v, '-');
      if (lo != NULL) {
        d->id.SerialHi = (uint32_t) strtoul(v, NULL, 16);
        d->id.SerialLo = (uint32_t) strtoul(lo + 1, NULL, 16);
        have_id |= 4;
      }
    } else if (strcmp(line, "key") == 0) {
      have_key = bytes_from_hex(v, d->key, 16) == 0;
    } else if (strcmp(line, "memory0") == 0) {
      d->memory0 = (uint32_t) strtoul(v, NULL, 16);
    } else if (strcmp(line, "desc_last_used") == 0) {
      d->desc.LastUsedTime = strtoll(v, NULL, 10);
    } else if (strcmp(line, "desc_memory") == 0) {
      d->desc.MemoryValue = (uint32_t) strtoul(v, NULL, 16);
    } else if (strcmp(line, "desc_major") == 0) {
      d->desc.MajorVersion = (uint32_t) strtoul(v, NULL, 10);
    } else if (strcmp(line, "desc_minor") == 0) {
      d->desc.MinorVersion = (uint32_t) strtoul(v, NULL, 10);
    } else if (strcmp(line, "desc_state") == 0) {
      d->desc.State = (uint32_t) strtoul(v, NULL, 10);
    } else if (strcmp(line, "desc_master") == 0) {
      bytes_from_hex(v, d->desc.MasterDigital, 16);
    } else if (strcmp(line, "desc_salt") == 0) {
      bytes_from_hex(v, d->desc.Salt, 16);
    } else if (strcmp(line, "desc_text") == 0) {
      for (size_t i = 0; i < 32 && strlen(v) >= 4 * (i + 1); i++) {
        uint8_t u[2];
        char part[5];
        memcpy(part, v + 4 * i, 4);
        part[4] = 0;
        if (bytes_from_hex(part, u, 2) != 0) {
          break;
        }
        d->desc.Description[i] = (uint16_t) (u[0] << 8 | u[1]);
      }
    }
  }
  fclose(f);
  return (have_id == 7 && have_key) ? 0 : E_NODONGLE;
}

/* Rewrites the state file with the dongle's whole state. */
static int save_dongle(const Dongle *d) {
  const char *path = getenv("EFCRYPT_DONGLE");
  char tmp[4096];
  FILE *f;

  if (path == NULL || snprintf(tmp, sizeof(tmp), "%s.tmp", path) >= (int) sizeof(tmp) ||
      (f = fopen(tmp, "w")) == NULL) {
    return E_NODONGLE;
  }
  fprintf(f, "developer_id=%08X\nproduct_id=%08X\nserial=%08X-%08X\n",
          d->id.DeveloperId, d->id.ProductId, d->id.SerialHi, d->id.SerialLo);
  put_hex(f, "key", d->key, 16);
  fprintf(f, "memory0=%08X\n", d->memory0);
  fprintf(f, "desc_last_used=%lld\ndesc_memory=%08X\n", (long long) d->desc.LastUsedTime, d->desc.MemoryValue);
  fprintf(f, "desc_major=%u\ndesc_minor=%u\ndesc_state=%u\n",
          d->desc.MajorVersion, d->desc.MinorVersion, d->desc.State);
  put_hex(f, "desc_master", d->desc.MasterDigital, 16);
  put_hex(f, "desc_salt", d->desc.Salt, 16);
  fprintf(f, "desc_text=");
  for (size_t i = 0; i < 32 && d->desc.Description[i] != 0; i++) {
    fprintf(f, "%04X", d->desc.Description[i]);
  }
  fputc('\n', f);
  if (fclose(f) != 0 || rename(tmp, path) != 0) {
    remove(tmp);
    return E_NODONGLE;
  }
  return 0;
}

/* Loads the dongle the context addresses; E_NODONGLE when it is not the plugged one. */
static int find_dongle(const DongleContext *ctx, Dongle *d) {
  if (ctx == NULL || load_dongle(d) != 0 || memcmp(ctx, &d->id, sizeof(DongleContext)) != 0) {
    return E_NODONGLE;
  }
  return 0;
}

EXPORT int plugeddongle(int *count) {
  Dongle d;
  if (count == NULL) {
    return E_ARG;
  }
  *count = load_dongle(&d) == 0 ? 1 : 0;
  return 0;
}

EXPORT int enumdongle(DongleContext **dongles, int *count) {
  Dongle d;
  if (dongles == NULL || count == NULL) {
    return E_ARG;
  }
  *dongles = NULL;
  *count = 0;
  if (load_dongle(&d) != 0) {
    return 0;
  }
  *dongles = malloc(sizeof(DongleContext));
  if (*dongles == NULL) {
    return E_ARG;
  }
  **dongles = d.id;
  *count = 1;
  return 0;
}

EXPORT int free_enum(DongleContext *dongles) {
  free(dongles);
  return 0;
}

EXPORT int keyfromdongle(const DongleContext *ctx, DongleKey *key) {
  Dongle d;
  if (key == NULL || find_dongle(ctx, &d) != 0) {
    return E_NODONGLE;
  }
  memset(key, 0, sizeof(*key));
  key->structSize = sizeof(DongleKey);
  memcpy(key->Key, d.key, 16);
  return 0;
}

EXPORT int getint(const DongleContext *ctx, uint32_t offset, int32_t *value) {
  Dongle d;
  if (value == NULL || offset != 0 || find_dongle(ctx, &d) != 0) {
    return E_NODONGLE;
  }
  *value = (int32_t) d.memory0;
  return 0;
}

EXPORT int getdongledesc(const DongleContext *ctx, DongleDescription *desc) {
  Dongle d;
  if (desc == NULL || find_dongle(ctx, &d) != 0) {
    return E_NODONGLE;
  }
  *desc = d.desc;
  return 0;
}

EXPORT int setdongledesc(const DongleContext *ctx, const DongleDescription *desc) {
  Dongle d;
  if (desc == NULL || find_dongle(ctx, &d) != 0) {
    return E_NODONGLE;
  }
  d.desc = *desc;
  d.desc.structSize = sizeof(DongleDescription);
  d.desc.Description[32] = 0;
  return save_dongle(&d);
}

